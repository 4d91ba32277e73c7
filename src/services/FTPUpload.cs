/*
 * Writes per-language JSON text as files into a site content folder on the local disk, keyed by
 * the site's domain name, and writes the same text into an hourly backup folder. The constructor
 * fixes both folders and creates them, so FTPUploadFilesByLanguages can write straight into them.
 * Each dictionary entry becomes one file per folder, named from the entity name and the entry key.
 */
using MenuOnlineFendanix.Entities;
using System.Text.Json;
using System.Text.Encodings.Web;

namespace MenuOnlineFendanix.services
{
    public class FTPUpload
    {
        private string backupFolderTime;

        private string remoteDirectory;
        private string backupDirectory;

        private readonly JsonSerializerOptions jsonOptions;
        /// <summary>
        /// This is captured once, when the instance is created, so the backup folder reflects
        /// creation time rather than write time.
        /// </summary>
        private DateTime now = DateTime.Now;

        public FTPUpload(SiteSettings settings)
        {
            // The stamp is year, month, day and hour, so a time of 14:05 gives a name ending in
            // 14. Instances created within the same hour share one backup folder and overwrite
            // each other's same-named files.
            backupFolderTime = now.ToString("yyyy") + now.ToString("MM") + now.ToString("dd") + now.ToString("HH");
            jsonOptions = new JsonSerializerOptions
            {
                WriteIndented = true,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            };

            // This relative path resolves against the process working directory, not the web root.
            remoteDirectory = "../webroot.example/Json/" + settings.DomainName + "/sitecontent/";
            CreateLocalDirectory(remoteDirectory);

            backupDirectory = $"../webroot.example/Json/{settings.DomainName}/sitecontent/backups/Backup_{backupFolderTime}/";
            CreateLocalDirectory(backupDirectory);
        }

        private void CreateLocalDirectory(string directoryToCreate)
        {
            Directory.CreateDirectory(directoryToCreate);
        }

        public void FTPUploadFilesByLanguages(string entityName, Dictionary<string, string> jsonToUploadList)
        {
            foreach (var item in jsonToUploadList)
            {
                // For example, entity Menu and key en give Menu_en.json.
                var fileName = entityName + "_" + item.Key + ".json";

                var backupPath = Path.Combine(backupDirectory, fileName);
                // The backup copy is written before the live file, and existing files of the same
                // name are overwritten.
                File.WriteAllText(backupPath, item.Value);

                var path = remoteDirectory + fileName;

                File.WriteAllText(path, item.Value);
            }
        }
    }

}
