/*
 * Checks three DLL.Utils rules on inputs built in each test, with no shared state. It pages an
 * in-memory DataTable into a hash carrying errorcode, totalcount, hasnext and lists. It reads menu
 * rights from a limit string by position. It expects the dongle class to refuse both binding and
 * checking a POS.
 */
using System.Data;
using Carpa.Web.Script;
using DLL.Utils;
using Xunit;

namespace DalvoNia.Tests
{
    /// <summary>
    /// Rules of DLL.Utils that the jobs rest on.
    /// </summary>
    public class UtilsTests
    {
        [Fact]
        public void PagerGivesThePageTheTotalAndWhetherMoreFollow()
        {
            var dt = new DataTable();
            dt.Columns.Add("id", typeof(int));
            for (int i = 0; i < 5; i++)
                dt.Rows.Add(i);
            // Page 0 with limit 2 over five rows returns ids 0 and 1, reports all five in
            // totalcount, and sets hasnext because three rows remain.
            var first = TablePagerData.GetPagerTable(dt, 0, 2);
            Assert.Equal(0, first.GetValue<int>("errorcode"));
            Assert.Equal(5, first.GetValue<int>("totalcount"));
            Assert.True(first.GetValue<bool>("hasnext"));
            // Page 2 starts at row 4, and only one of its two slots exists, so it holds just id 4
            // and hasnext is false.
            var last = TablePagerData.GetPagerTable(dt, 2, 2);
            Assert.Single(last.GetValue<DataTable>("lists").Rows);
            Assert.Equal(4, last.GetValue<DataTable>("lists").Rows[0]["id"]);
            Assert.False(last.GetValue<bool>("hasnext"));
            // Page 3 would start at row 6, past all five rows, so the answer carries no "lists"
            // key at all.
            var past = TablePagerData.GetPagerTable(dt, 3, 2);
            Assert.False(past.ContainsKey("lists"));
        }

        [Fact]
        public void MenuLimitIsGrantedByItsPositionInTheLimitString()
        {
            // With "0101", position 2 is a '1' when counted from one, position 3 is a '0', and
            // position 5 lies past the four-character string, so only menu 2 is granted.
            var limit = LimitUtils.GetInstance("00001", "0101");
            Assert.True(limit.CheckMenuLimit(2));
            Assert.False(limit.CheckMenuLimit(3));
            Assert.False(limit.CheckMenuLimit(5));
        }

        [Fact]
        public void TheDongleRefusesBindingAndChecking()
        {
            IHashObject pos = new HashObject();
            pos["dbname"] = "POSDB";
            pos["posname"] = "POS8";
            pos["menid"] = 1;
            Assert.True(PosDog.Bind(pos).GetValue<int>("code") < 0);
            Assert.True(PosDog.Check(pos).GetValue<int>("code") < 0);
            // After the refused bind, the account lookup must not find the POS either.
            Assert.False(DLL.Manage.AccountDLL.CheckPosExsist("POSDB", "POS8"));
        }
    }
}
