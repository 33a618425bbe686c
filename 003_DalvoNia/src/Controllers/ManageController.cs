/*
 * Exposes system settings, retail options, POS and operator lookups and permission checks, each a
 * one-line pass-through to ManageDLL with CurrentDB from the base controller and the result
 * wrapped by ResultToJson.toJson with true. SetSysData is the only action that writes; it takes
 * its name and value from a POST body, while every other action reads query values or nothing.
 */
using System.Net.Http;
using System.Web.Http;
using DLL.Manage;
using DalvoNia.Utils;

namespace DalvoNia.Controllers
{
    public class ManageController : BaseApiController
    {
        /// <summary>获取当前登陆操作员的信息</summary>
        [HttpGet]
        public HttpResponseMessage GetLoginUser()
        {
            return ResultToJson.toJson(ManageDLL.GetLoginUser(CurrentDB), true);
        }

        /// <summary>获取系统参数</summary>
        /// <param name="subName">配置项名，除非大小写敏感的数据库下别的编码成员的全称。</param>
        public HttpResponseMessage GetSysDaya(string subName)
        {
            // subName is forwarded unchanged; no case folding or trimming happens here, so
            // matching follows whatever ManageDLL.GetSysDaya applies.
            return ResultToJson.toJson(ManageDLL.GetSysDaya(CurrentDB, subName), true);
        }

        /// <summary>设置系统参数</summary>
        [HttpPost]
        public HttpResponseMessage SetSysData(SysDataRequest request)
        {

            // SubName and SubValue come from the posted SysDataRequest and are passed on without
            // any checks in this controller.
            return ResultToJson.toJson(ManageDLL.SetSysData(CurrentDB, request.SubName, request.SubValue), true);
        }


        /// <summary>获取零售选项配置</summary>
        public HttpResponseMessage GetRetailConfig(string cmode, string retailTypeid, string operatoID)
        {
            return ResultToJson.toJson(ManageDLL.GetRetailConfig(CurrentDB, cmode, retailTypeid, operatoID), true);
        }


        /// <summary>获取配置文件中所有的配置项数据</summary>
        public HttpResponseMessage GetDitDefFomat()
        {
            return ResultToJson.toJson(ManageDLL.GetDitDefFomat(CurrentDB), true);
        }

        /// <summary>查询POS标记站点</summary>
        public HttpResponseMessage GetMenInfo()
        {
            return ResultToJson.toJson(ManageDLL.GetMenInfo(CurrentDB), true);
        }

        /// <summary>获取所有POS机信息</summary>
        public HttpResponseMessage GetPosInfo()
        {
            return ResultToJson.toJson(ManageDLL.GetPosInfo(CurrentDB), true);
        }

        /// <summary>获取所有系统参数</summary>

        [HttpGet]
        public HttpResponseMessage GetAllSysData()
        {
            return ResultToJson.toJson(ManageDLL.GetAllSysData(CurrentDB), true);
        }

        /// <summary>获取所有UI配置参数</summary>

        [HttpGet]
        public HttpResponseMessage GetAllSysCon()
        {   
            return ResultToJson.toJson(ManageDLL.GetAllSysCon(CurrentDB), true);
        }

        /// <summary>获取POS机绑定信息</summary>

        [HttpGet]
        public HttpResponseMessage GetPosBingdingInfo(string posName)
        {   
            // posName comes from the query string and is passed through untouched, with no check
            // for empty.
            return ResultToJson.toJson(ManageDLL.GetPosBingdingInfo(CurrentDB, posName), true);
        }

        /// <summary>获取操作员权限</summary>

        [HttpGet]
        public HttpResponseMessage GetMDRight(string menID)
        {   
            return ResultToJson.toJson(ManageDLL.GetMDRight(CurrentDB, menID), true);
        }

        /// <summary>获取单据分权限配置</summary>

        [HttpGet]
        public HttpResponseMessage CheckLimit(string operatorid, int vchtype)
        {    
            return ResultToJson.toJson(ManageDLL.CheckLimit(CurrentDB, operatorid, vchtype), true);
        }
    }
}
