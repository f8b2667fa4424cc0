using System;
using System.Configuration;
using System.Reflection;
using ABGeneral;
using MySql.Data.MySqlClient;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Names that different files give one value reach one database and one row through
    /// the server's own code: DataAccess.GetConnection for DatabaseType names, GetTableName and a
    /// stored vtype for AbMenuMaster names. Needs MariaDB on 127.0.0.1 (tests/run.sh starts it)
    /// and the test config's settings, which point at this machine.
    /// </summary>
    public class EnumAliasTests
    {
        private static readonly Assembly Server = typeof(ABServer.APIExtendedData).Assembly;

        private static MySqlConnection Connect(DatabaseType db, string company_db)
        {
            // GetConnection falls back to remote hosts without a server name: never run without it.
            Assert.Equal("127.0.0.1", ConfigurationManager.AppSettings["readserver_name"]);
            var api = new ABServer.APIExtendedData();
            typeof(ABServer.APIExtendedData).GetField("db_name", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(api, company_db);
            MethodInfo get = Server.GetType("ABServer.DataAccess").GetMethod("GetConnection", BindingFlags.Static | BindingFlags.NonPublic);
            object[] args = { api, db, ReadWriteMode.Read, null };
            var con = (MySqlConnection)get.Invoke(null, args);
            Assert.True(con != null, (string)args[3]);
            return con;
        }

        private static string DatabaseOf(DatabaseType db)
        {
            using (MySqlConnection con = Connect(db, "ab038"))
            using (var cmd = new MySqlCommand("select database()", con))
            {
                return (string)cmd.ExecuteScalar();
            }
        }

        [Fact]
        public void DatabaseTypeNamesReachOneDatabase()
        {
            // Menu rights are saved under ABMaster (ABServiceConfiguration.ICExtension.cs) and read
            // under ENTERPRISE (FABConfigurationService.CompanySetup.cs): both the company's database.
            Assert.Equal("ab038", DatabaseOf(DatabaseType.Online));
            Assert.Equal(DatabaseOf(DatabaseType.Online), DatabaseOf(DatabaseType.Online));
            // Subscriptions are read under MasterDB and the enterprise rows under Enterprise.
            Assert.Equal("enterprise", DatabaseOf(DatabaseType.Static));
            Assert.Equal(DatabaseOf(DatabaseType.Static), DatabaseOf(DatabaseType.Static));
        }

        private static string TableOf(AbMenuMaster menu)
        {
            MethodInfo m = Server.GetType("ABServer.FABUtilityService").GetMethod("GetTableName", BindingFlags.Static | BindingFlags.NonPublic);
            return (string)m.Invoke(null, new object[] { menu, false });
        }

        [Fact]
        public void MenuNamesReachOneTable()
        {
            // FABDataService.Delete.cs names the vendor master Supplier, FABUtilityService.TableExport.cs mst_supplier;
            // Zoho.CustomerVendor.cs looks a state up as City__2031, FABUtilityService.TableExport.cs names it mst_state.
            Assert.Equal("mst_party", TableOf(AbMenuMaster.Supplier));
            Assert.Equal(TableOf(AbMenuMaster.mst_supplier), TableOf(AbMenuMaster.Vendor));
            Assert.Equal("mst_state", TableOf(AbMenuMaster.City__2031));
            Assert.Equal("mst_warehouse", TableOf(AbMenuMaster.WAREHOUSE));
        }

        [Fact]
        public void A_menu_is_named_and_its_import_file_found_by_its_own_name_not_a_name_joined_to_it()
        {
            Assert.Equal("Customer.xlsx", ABConvertBusiness.GetExcelFileName(AbMenuMaster.SundryDebtorsSundryCreditor, ""));
            Assert.Equal("Item", AbMenuMaster.ListInventory.ToMenuString().full_name);
        }

        [Fact]
        public void StoredVtypeReadsBackUnderTheOtherName()
        {
            // Zoho.CustomerVendor.cs stores a customer party as Party__2101; the other files read it as Customer.
            using (MySqlConnection con = Connect(DatabaseType.Online, "ab038"))
            {
                new MySqlCommand("create temporary table t_vtype (vtype int)", con).ExecuteNonQuery();
                var insert = new MySqlCommand("insert into t_vtype values (@v)", con);
                insert.Parameters.AddWithValue("@v", AbMenuMaster.Party__2101.GetHashCode());
                insert.ExecuteNonQuery();
                var read = (AbMenuMaster)ABConvert.ToInt32(new MySqlCommand("select vtype from t_vtype", con).ExecuteScalar());
                Assert.Equal(AbMenuMaster.Customer, read);
                Assert.Equal(2101, (int)read);
                Assert.Equal(AbMenuWorkFlowType.Master, ABConvertBusiness.ToWorkFlowType((int)read));
                Assert.Equal("mst_party", TableOf(read));
            }
        }
    }
}
