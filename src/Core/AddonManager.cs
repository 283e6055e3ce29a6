/*
 * Keeps a single registry of addon factories by name and turns a named factory into a live addon.
 * Create asks the factory for an Addon, keeps it in a list and hooks each of its elements into the
 * given context according to its TypeId. Commands go to the command manager, drawers to the root
 * drawer list, and control event handlers to the observer's handler list.
 */
namespace BRADANIX.Core
{
    using System.Collections.Generic;

    public class AddonElement
    {
        public enum TypeIdCode
        {
            TimeFrame,
            Drawer,
            Command,
            ControlEventHandler,
        }

        public string Name { get; set; }
        public TypeIdCode TypeId { get; set; }
        /// <summary>
        /// Must have the concrete type matching TypeId, because AddonManager.Create casts it and a
        /// mismatch throws InvalidCastException.
        /// </summary>
        public object Object;

        public AddonElement(string Name_, TypeIdCode TypeId_, object Object_)
        {
            Name = Name_;
            TypeId = TypeId_;
            Object = Object_;
        }
    }

    public class Addon
    {
        public IList<AddonElement> Elements = new List<AddonElement>();
    }

    public class AddonManager
    {
        static AddonManager instance = new AddonManager();

        Dictionary<string, AddonFactory> addonFactoryMap;
        IList<Addon> addonList;

        public static AddonManager Instance
        {
            get
            {
                return instance;
            }
        }

        AddonManager()
        {
            addonFactoryMap = new Dictionary<string, AddonFactory>();
            addonList = new List<Addon>();
        }

        public void Add(AddonFactory addonFactory)
        {
            // Dictionary.Add throws ArgumentException when a factory with the same Name is already
            // registered.
            addonFactoryMap.Add(addonFactory.Name, addonFactory);
        }

        public void Create(CyrozoContext cyrozoContext, string addonName)
        {
            AddonFactory addonFactory;
            // Unknown names and null factories are ignored without error, as is a factory that
            // returns null below.
            if (!addonFactoryMap.TryGetValue(addonName, out addonFactory) || addonFactory == null) return;
            Addon addon = addonFactory.Create(cyrozoContext);
            if (addon == null) return;
            addonList.Add(addon);
            foreach (AddonElement addonElement in addon.Elements)
            {
                switch (addonElement.TypeId)
                {
                    case AddonElement.TypeIdCode.Command: cyrozoContext.CommandManager.Add((Command)addonElement.Object); break;
                    case AddonElement.TypeIdCode.Drawer: cyrozoContext.DrawerManager.Root.DrawerList.Add((Drawer)addonElement.Object); break;
                    case AddonElement.TypeIdCode.ControlEventHandler: cyrozoContext.controlEventObserver.Handlers.Add((CyrozoControlEventHandler)addonElement.Object); break;
                    // TimeFrame elements stay in the stored addon but are not registered anywhere.
                    case AddonElement.TypeIdCode.TimeFrame: break;
                }
            }
        }
    }
}
