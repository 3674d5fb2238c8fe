using System.Collections.Generic;
using BelreRio.DAL.User;
using BelreRio.Objects;

namespace BelreRio.Classes
{
    /// <summary>
    /// Facade over UserInteraction for the mail providers.
    /// </summary>
    public class ProviderSettingsClass
    {
        UserInteraction objUserInteraction = UserInteraction.Instance;

        /// <summary>
        /// Providers from ProviderSettings.xml, or null when there are none.
        /// </summary>
        public List<ProviderSettingsObject> GetProviderSettings()
        {
            return objUserInteraction.GetProviderSettings();
        }
    }
}
