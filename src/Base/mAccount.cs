using System;
using System.Data;
using System.IO;

using Newtonsoft.Json;

namespace PELDERIX.Mobile.Base
{
    /// <summary>
    /// The signed-in customer, kept with the phone and password it signed in with in the app's
    /// files folder between starts, and the file helpers the booking files use.
    /// </summary>
    public static class mAccount
    {
        const string FileAccount = "Account.txt";

        public static string mId_Customer = "";
        public static string mNama = "";
        public static bool IsAllowCash;
        public static bool IsAllowCredit;

        public static void SaveAccount(string id_customer, string nama, string tlp, string pass, bool isAllowCash, bool isAllowCredit)
        {
            mId_Customer = id_customer;
            mNama = nama;
            IsAllowCash = isAllowCash;
            IsAllowCredit = isAllowCredit;

            var account = new string[] { id_customer, nama, tlp, pass, isAllowCash.ToString(), isAllowCredit.ToString() };
            Save(GetFolderDef(), FileAccount, JsonConvert.SerializeObject(account));
        }

        /// <summary>
        /// Loads the saved account back; false when none is saved.
        /// </summary>
        public static bool LoadAccount()
        {
            try
            {
                var account = JsonConvert.DeserializeObject<string[]>(File.ReadAllText(Path.Combine(GetFolderDef(), FileAccount)));
                mId_Customer = account[0];
                mNama = account[1];
                IsAllowCash = Engine.ToBoolean(account[4]);
                IsAllowCredit = Engine.ToBoolean(account[5]);
                return mId_Customer != "";
            }
            catch
            {
                return false;
            }
        }

        public static string GetFolderDef()
        {
            return Android.App.Application.Context.FilesDir.AbsolutePath;
        }

        public static bool Save(string folder, string filename, string text)
        {
            try
            {
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, filename), text);
                return true;
            }
            catch (Exception ex)
            {
                Engine.SetProgress("#ERROR (Save) : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The DataSet the file's JSON holds, as Engine.UploadWebServer writes it; null when the
        /// file can't be read.
        /// </summary>
        public static DataSet Read(string folder, string filename)
        {
            try
            {
                return JsonConvert.DeserializeObject<DataSet>(File.ReadAllText(Path.Combine(folder, filename)));
            }
            catch (Exception ex)
            {
                Engine.SetProgress("#ERROR (Read) : " + ex.Message);
                return null;
            }
        }
    }
}
