// Replacement for the host's SDK (no registry serves it): what the host offers its plug-ins and
// what the plug-ins offer the host.
using Sims3WorkshopSDK.Classes;

namespace Sims3WorkshopSDK.Interfaces
{
    public interface IWorkshop
    {
        /// <summary>The project open in the host, or null.</summary>
        IProjectModel GetCurrentProjectModel();

        /// <summary>The creator's details, or null when the user gives none.</summary>
        CreatorDetails GetCreatorDetails();

        /// <summary>A GUID string computed from the text: the same text always gives the same GUID.</summary>
        string CreateGuid(string text);

        UploadResult Upload(string fileName, byte[] data);
    }

    public interface IProjectModel
    {
        /// <summary>The project packed as a Package.Sims3Package.</summary>
        object ExportSims3Pack();
    }

    public interface IExportPlugin
    {
        string MenuItemText { get; }

        void Export();
    }

    public interface RunnableWorkshopExtensionForm
    {
        void SetWorkshopInstance(IWorkshop workshop);
    }
}
