/*
 * Keeps user settings in the application's Properties dictionary rather than in SQLite. Each
 * setter writes the value and then starts a background save.
 */
using SynoNo.Core.Models;
using SynoNo.Data.Abstractions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SynoNo.Data.Stores
{
    public class SettingsStore : ISettingsStore
    {
        public bool NeverWarnRotationLock 
        {
            // Reads false when the key has never been set, since Get falls back to default(T).
            get => Get<bool>(nameof(NeverWarnRotationLock));
            set
            {
                Set(nameof(NeverWarnRotationLock), value);
                Save();
            }
        }

        private void Save()
        {
            // Fire-and-forget: the setter returns before the save finishes, and errors from the
            // save are not observed here.
            Task.Run(async () =>
            {
                await Application.Current.SavePropertiesAsync();
            });
        }
        private IDictionary<string, object> Properties => Application.Current.Properties;

        private T Get<T>(string key)
        {
            if (Properties.ContainsKey(key))
                return (T)Properties[key];
            else
                return default(T);
        }

        private void Set(string key, object value)
        {
            if (Properties.ContainsKey(key))
                Properties[key] = value;
            else 
                Properties.Add(key, value);
        }
    }
}
