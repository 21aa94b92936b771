/*
 * Saves and loads game progress (score, current level index and a version string) as JSON in the
 * app's isolated storage, using the same relative file path for both. Loading starts from defaults
 * of level -1 and an empty score, and keeps those whenever the file is missing, unreadable or
 * holds no TotalScore; such errors go to the soft handler. Saving creates the folder if needed,
 * overwrites the file and sends errors to the regular handler.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization.Json;
using System.IO;
using System.IO.IsolatedStorage;

namespace TaldeRia
{
    /// <summary>
    /// Serialized by DataContractJsonSerializer, which with no contract attributes uses its public
    /// read/write properties.
    /// </summary>
    public class Data
    {
        public Score TotalScore { get; set; }
        public int CurrentLevelIdx { get; set; }
        public string LastSavedByVersion { get; set; }
    }
    public static class DataLoader
    {
        public static Data Load()
        {
            return LoadSavedGameOnAndroid();
        }

        /// <summary>
        /// read Data from android files storage
        /// </summary>
        /// <returns></returns>
        private static Data LoadSavedGameOnAndroid()
        {
            Global.TestAndroidAppApplicationContext("some json data");
            Data data = null;
            try
            {
                // Defaults are built before the file is opened, so any exception below still
                // leaves a usable result rather than null.
                data = new Data { CurrentLevelIdx = -1,
                    LastSavedByVersion = null,
                    TotalScore = new Score { MaxPoints = 0, Artifacts = new List<long>(), PointsPerLevel = new List<long>() }
                };

                using IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();
                IsolatedStorageFile.GetUserStoreForDomain().Dispose();

                using (IsolatedStorageFileStream str = new IsolatedStorageFileStream(FileName, FileMode.Open, isolatedStorage))           
                using (var reader = new StreamReader(str))
                {
                    var loadedData = DataLoader.DeSerializeFromJson(reader, str);
                    // A parsed object without TotalScore is discarded, so callers can rely on a
                    // non-null score.
                    if (loadedData != null && loadedData.TotalScore != null)
                       data = loadedData;                    
                }
            }
            catch (Exception exc)
            {
                MyExceptionSoftHandler(exc);
            }
            
            return data;        
        }
       
        /// <summary>
        /// Parse data back from file format to current match setup.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="stream"></param>
        private static Data DeSerializeFromJson(StreamReader reader, Stream stream=null)
        {
            var ser = new DataContractJsonSerializer(typeof(Data));
            // The serializer reads from the stream itself; the reader is only drained afterwards.
            var obj =     ser.ReadObject(stream) ;

            reader.ReadToEnd();
            return obj as Data;
        }

        private static void MyExceptionHandler(Exception exc)
        {
            Global.MyExceptionHandler(exc);
        }

        private static void MyExceptionSoftHandler(Exception exc)
        {
            Global.MyExceptionSoftHandler(exc);
        }

        private static string FileName { get; } = "DataFolder\\KvP.json";
    }

    public static class DataSaver
    {
        public static void Save(Data data)
        {
            // A null argument throws to the caller before storage is touched, unlike storage
            // errors, which are caught below.
            if (data == null)
                throw new ArgumentNullException();
            SaveCurrentGameOnAndroid(data);
        }

        /// <summary>
        /// store match as json-file in android file storage
        /// </summary>
        /// <param name="data">data to store</param>
        private static void SaveCurrentGameOnAndroid(Data data)
        {
            try
            {
                using IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();
                IsolatedStorageFile.GetUserStoreForDomain().Dispose();

                // The folder must exist before a file stream inside it can be opened.
                if (!isolatedStorage.DirectoryExists("DataFolder"))
                {
                    isolatedStorage.CreateDirectory("DataFolder");
                }

                // FileMode.Create replaces any earlier save rather than appending to it.
                using (IsolatedStorageFileStream str = new IsolatedStorageFileStream(FileName, FileMode.Create, isolatedStorage))
                using (var writer = new StreamWriter(str))
                {
                    var ser = new DataContractJsonSerializer(typeof(Data));
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // The JSON is first written to memory, then turned into a string with
                        // Encoding.Default and written through the StreamWriter.
                        ser.WriteObject(ms, data);
                        String s = Encoding.Default.GetString(ms.ToArray());
                        writer.Write(s); //write the converted value
                    }
                }
            }
            catch (Exception exc)
            {
                MyExceptionHandler(exc);
            }
        }

        private static void MyExceptionHandler(Exception exc)
        {
            Global.MyExceptionHandler(exc);
        }

        private static void MyExceptionSoftHandler(Exception exc)
        {
            Global.MyExceptionSoftHandler(exc);
        }

        /// <summary>
        /// Must match DataLoader's path, or saved progress would not be found on load.
        /// </summary>
        private static string FileName { get; } = "DataFolder\\KvP.json";
    }
}
