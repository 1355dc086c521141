// Replacement for the host's SDK (no registry serves it): the base of a plug-in that the host loads.
using Sims3WorkshopSDK.Interfaces;

namespace Sims3WorkshopSDK
{
    public enum PluginResult
    {
        OK
    }

    public abstract class WorkshopExtension
    {
        /// <summary>Set by the host before it calls Initialize.</summary>
        public IWorkshop Workshop { get; set; }

        public abstract string Name { get; }

        public abstract PluginResult Initialize();

        public abstract PluginResult Close();
    }
}
