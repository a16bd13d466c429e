using System;
using System.Data;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace PELDERIX.Mobile
{
    public static partial class Engine
    {
        /// <summary>
        /// Uploads the tables, as one DataSet's JSON (what mAccount.Read reads back), as the file
        /// folder/filename on the web server; true when the server takes it.
        /// </summary>
        public static async Task<bool> UploadWebServer(string folder, string filename, DataTable[] tables)
        {
            try
            {
                var ds = new DataSet();
                foreach (DataTable table in tables)
                {
                    ds.Tables.Add(table.Copy());
                }
                string text = await SQL.Send(folder + "/" + Uri.EscapeDataString(filename), JsonConvert.SerializeObject(ds));
                return JsonConvert.DeserializeObject<bool>(text);
            }
            catch (Exception ex)
            {
                SetProgress("#ERROR (UploadWebServer) : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The text of the file folder/filename on the web server; "" when it can't be had.
        /// </summary>
        public static async Task<string> DownloadWebServer(string folder, string filename)
        {
            try
            {
                return await SQL.Send(folder + "/" + Uri.EscapeDataString(filename), null);
            }
            catch (Exception ex)
            {
                SetProgress("#ERROR (DownloadWebServer) : " + ex.Message);
                return "";
            }
        }
    }
}
