<%@ Application Language="C#" Inherits="DalvoNia.MvcApplication" %>
