/*
 * Keeps one settings file in the shared ProgramData area and reads or writes it as XML.
 * ProgramDataPath builds the path and creates the folder and an empty file on first use, and
 * GetUwpProgramDataPath hands that path out. Callers pass the path to GetData and SetData, which
 * serialize any type T with XmlSerializer. Both I/O methods catch every exception and log its
 * message, so failures become default(T) or a silent no-op rather than reaching the caller.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Windows.Storage;
using Windows.Storage.Streams;
using static SydaRex.Util.CalmeVo;

namespace SydaRex.AudioConfig
{
    /// <summary>
    /// UWP 프로세스 격리로 인해, UWP ProgramData 폴더에 저장하도록 수정
    /// </summary>
    [Serializable]
    public class UWPProgramData
    {
        /// <summary>
        /// Windows 초기 설정으로 생성된 사용자 계정 Id(구분색용)
        /// </summary>
        public string FirstSystemUserId { get; set; }
        /// <summary>
        /// 설치된 제조업체 명칭(PreInstall용)
        /// </summary>
        public string ManufacturerName { get; set; }
    }

    /// <summary>
    /// UWP ProgramData 폴더에 파일IO 기능 제공 클래스
    /// </summary>
    public class UwpProgramDataConfig
    {
        private static string ProgramDataPath
        {
            get
            {
                // Each read rebuilds the path from the system ProgramData folder and a BranoTra
                // subfolder, with the file name lowercased to branotradata.dat.
                string filePath = string.Format("{0}\\{1}", SystemDataPaths.GetDefault().ProgramData, "BranoTra");
                string fileName = @"BranoTraData.dat";
                string fullPath = string.Format("{0}\\{1}", filePath, fileName.ToLower());
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }
                if (!File.Exists(fullPath))
                {
                    // File.Create returns an open stream, so closing it at once leaves an empty
                    // file behind for later opens.
                    File.Create(fullPath).Close();
                }
                return fullPath;
            }
        }

        /// <summary>
        /// UWP ProgramData 폴더에 저장하도록 수정, 풀 패스 리턴
        /// </summary>
        /// <returns></returns>
        public static string GetUwpProgramDataPath()
        {
            return ProgramDataPath;
        }

        public static T GetData<T>(string filePath)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            FileStream fileStream = null;
            XmlReader xmlReader;
            try
            {
                using (fileStream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Read))
                {
                    // DTD processing is prohibited, so a document type declaration in the file
                    // makes reading fail and ends in the catch below.
                    xmlReader = new XmlTextReader(fileStream) { DtdProcessing = DtdProcessing.Prohibit };
                    // An empty file, such as the one ProgramDataPath creates, has no XML root, so
                    // it is skipped and default(T) is returned instead of letting Deserialize
                    // throw.
                    if (fileStream.Length > 0)
                    {
                        T returnValue = (T)serializer.Deserialize(xmlReader);
                        fileStream.Close();
                        return returnValue;
                    }
                    fileStream.Close();
                }
                return default(T);
            }
            catch (Exception ex)
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                LogError(ex.Message);
                return default(T);
            }
        }

        public static void SetData<T>(T data, string filePath)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            FileStream fileStream = null;
            try
            {
                // FileMode.Create truncates any existing file, so the file holds only this one
                // serialized object afterwards.
                using (fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    serializer.Serialize(fileStream, data);
                    fileStream.Close();
                }
            }
            catch (Exception ex)
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                LogError(ex.Message);
            }
        }
    }
}
