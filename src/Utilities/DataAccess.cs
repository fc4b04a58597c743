/*
 * Runs read-only SQL queries against the database named by the DRARIRAChatBot connection string
 * and turns the rows into strings for the bot. Each method opens its own connection in a using
 * block, so the connection closes when the method exits, even on an exception. Caller input is
 * bound as a SQL parameter rather than joined into the query text. The lookups return a delivery
 * unit's state as a JSON string, a production order's dispatch flag as plain text, and lists of
 * production order ids or work cell names. The methods share no state.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Http;

namespace StandaloneBot.Utilities
{
    public class DataAccess
    {
        [HttpGet]
        public string GetDeliveryUnitStatus(string deliveryUnit)
        {
            // If the configuration has no DRARIRAChatBot entry, the indexer returns null and this
            // line throws a NullReferenceException.
            var connectionString = ConfigurationManager.ConnectionStrings["DRARIRAChatBot"].ConnectionString;
            string sqlStatement = string.Empty;
            DataSet ds = new DataSet();
            string output;
            string readStatus=string.Empty;
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                sqlStatement = sqlStatement + "select state from [Execution].[DeliveryUnitStatus] where DeliveryUnitId = @DeliveryUnitId";
                
                SqlCommand cmd = new SqlCommand(sqlStatement, conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add(new SqlParameter("@DeliveryUnitId", deliveryUnit));
                DataTable dt = new DataTable();
                dt.Load(cmd.ExecuteReader());
                ds.Tables.Add(dt);
                // The query runs a second time here. This reader, not the DataTable filled above,
                // supplies the result.
                SqlDataReader reader = cmd.ExecuteReader();
                // If several rows match, the last row's state wins. If none match, readStatus
                // stays empty.
                while (reader.Read())
                {
                    readStatus=reader["state"].ToString();
                }

                // Serializing a string wraps it in quotes with JSON escaping, so a state of
                // Running becomes "Running". Formatting.None overrides the indented default set at
                // startup.
                output = JsonConvert.SerializeObject(readStatus, Newtonsoft.Json.Formatting.None);

                // Overwrites DeliveryUnitStatus.json in the process temp folder on each call.
                File.WriteAllText(Path.Combine(Path.GetTempPath(), "DeliveryUnitStatus.json"),output);
            }
            return output;
        }

        [HttpGet]
        public string GetDispatchFromProductionOrder(string productionOrderId)
        {
            var connectionString = ConfigurationManager.ConnectionStrings["DRARIRAChatBot"].ConnectionString;
            string sqlStatement = string.Empty;
            DataSet ds = new DataSet();
            String dispatchReceived = string.Empty;
            string output;
            
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                    conn.Open();
                    sqlStatement = sqlStatement + "select DispatchReceived from [Execution].[ProductionOrder] where ProductionOrderId = @productionOrderId";
                
                SqlCommand cmd = new SqlCommand(sqlStatement, conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add(new SqlParameter("@productionOrderId", productionOrderId));
                DataTable dt = new DataTable();
                dt.Load(cmd.ExecuteReader());
                ds.Tables.Add(dt);

                SqlDataReader reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    // Any non-NULL DispatchReceived value counts as dispatched, and NULL gives Not
                    // Dispatched. With several rows, the last one decides.
                    dispatchReceived = (!DBNull.Value.Equals(reader["DispatchReceived"])) ? "Dispatched" : "Not Dispatched";
                }

                output = JsonConvert.SerializeObject(dispatchReceived, Newtonsoft.Json.Formatting.None);
            }
            // Returns the plain text rather than the serialized form, so the caller gets
            // Dispatched without quotes. If no order matches, it gets an empty string.
            return dispatchReceived;
        }

        /// <summary>
        /// Get the list of production orders based on the masterItem
        /// </summary>
        /// <param name="masterItem"></param>
        /// <returns></returns>
        [HttpGet]
        public List<string> GetProductionOrdersForMasterItem(string masterItem)
        {
            var connectionString = ConfigurationManager.ConnectionStrings["DRARIRAChatBot"].ConnectionString;
            string sqlStatement = string.Empty;
            DataSet ds = new DataSet();
            List<string> productionOrderIds = null;
           
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                // The match is on the deliveryunit column, so masterItem is compared with delivery
                // unit values.
                sqlStatement = sqlStatement + "select ProductionOrderId from [Execution].[ProductionOrder] where deliveryunit = @masterItem";
                
                SqlCommand cmd = new SqlCommand(sqlStatement, conn);
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add(new SqlParameter("@masterItem", masterItem));
                DataTable dt = new DataTable();
                dt.Load(cmd.ExecuteReader());
                ds.Tables.Add(dt);

                SqlDataReader reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    // The list comes from the whole DataTable, so each pass rebuilds the same full
                    // list. The reader only decides whether any row exists.
                    productionOrderIds = dt.AsEnumerable().Select(r => r.Field<string>("ProductionOrderId")).ToList();
                }

                foreach (string id in productionOrderIds ?? new List<string>())
                {
                    string output = JsonConvert.SerializeObject(id, Newtonsoft.Json.Formatting.None);
                }
            }
            // Returns null, not an empty list, when no production order matches, because the list
            // is assigned only inside the loop.
            return productionOrderIds;
        }

        /// <summary>
        /// Get the list of work cells that have an external producer
        /// </summary>      
        /// <returns></returns>
        [HttpGet]
        public List<string> GetStationsWithExternalProducer()
        {
            var connectionString = ConfigurationManager.ConnectionStrings["DRARIRAChatBot"].ConnectionString;
            string sqlStatement = string.Empty;
            DataSet ds = new DataSet();
            List<string> stationNames = null;

            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                // Selects distinct names of WORKCELL equipment that has an attribute whose key is
                // among the ids the subquery returns. The subquery filters on
                // EquipmentTypeAttributeId 'ExternalProducer' and AttributeValue 'True'. All
                // values are literals, so no parameters are bound.
                sqlStatement = sqlStatement + "" +
                    " select distinct equipment.Name" +
                    " from [Equipment].[Equipment] equipment " +
                    " join[Equipment].[EquipmentAttribute] eAttribute " +
                    " on equipment.Id = eAttribute.[EquipmentKey] " +
                    " where eAttribute.EquipmentTypeAttributeKey in " +
                    " (select Id from [Equipment].[EquipmentTypeAttribute] where EquipmentTypeAttributeId = 'ExternalProducer' " +
                    " and AttributeValue = 'True') and equipment.EquipmentType ='WORKCELL'";

                SqlCommand cmd = new SqlCommand(sqlStatement, conn);
                cmd.CommandType = CommandType.Text;
                DataTable dt = new DataTable();
                dt.Load(cmd.ExecuteReader());
                ds.Tables.Add(dt);

                SqlDataReader reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    // As above, the list is taken from the DataTable as a whole, and the reader
                    // loop only confirms that at least one row exists.
                    stationNames = dt.AsEnumerable().Select(r => r.Field<string>("Name")).ToList();
                }

                foreach (string id in stationNames ?? new List<string>())
                {
                    string output = JsonConvert.SerializeObject(id, Newtonsoft.Json.Formatting.None);
                }
            }
            // Returns null when no work cell qualifies.
            return stationNames;
        }
    }
}
