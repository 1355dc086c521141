// Stand-in for the host program (not the real program, which is not rebuilt): a workshop with a
// settable current project, creator and upload folder, and a project that packs its resources.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Package;
using Package.Sims3Files;
using Sims3WorkshopSDK.Classes;
using Sims3WorkshopSDK.Interfaces;

namespace Sims3WorkshopSDK
{
    public class StandInWorkshop : IWorkshop
    {
        public IProjectModel CurrentProject { get; set; }

        /// <summary>Empty stands for a user who gives no details.</summary>
        public string CreatorName { get; set; } = "";

        /// <summary>Where uploads are written; the upload server is not rebuilt beyond that.</summary>
        public string UploadFolder { get; set; }

        public IProjectModel GetCurrentProjectModel()
        {
            return CurrentProject;
        }

        public CreatorDetails GetCreatorDetails()
        {
            return string.IsNullOrEmpty(CreatorName) ? null : new CreatorDetails { Name = CreatorName };
        }

        public string CreateGuid(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).ToString();
            }
        }

        public UploadResult Upload(string fileName, byte[] data)
        {
            try
            {
                Directory.CreateDirectory(UploadFolder);
                File.WriteAllBytes(Path.Combine(UploadFolder, fileName), data);
                return UploadResult.Ok;
            }
            catch (Exception)
            {
                return UploadResult.Error;
            }
        }
    }

    public class StandInProject : IProjectModel
    {
        readonly string _name;
        readonly Resource[] _resources;

        public StandInProject(string name, params Resource[] resources)
        {
            _name = name;
            _resources = resources;
        }

        public object ExportSims3Pack()
        {
            DBPF package = new DBPF { Name = _name + ".package", Guid = _name };
            Array.ForEach(_resources, package.AddEntry);
            Sims3Package sims3Pack = new Sims3Package { DisplayName = _name, PackageId = _name };
            sims3Pack.AddFile(package);
            sims3Pack.Serialize();
            return sims3Pack;
        }
    }
}
