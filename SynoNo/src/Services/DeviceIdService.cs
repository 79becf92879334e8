/*
 * Gives the device a stable identifier that is kept in Xamarin.Essentials Preferences under one
 * key. The first instance builds and stores a value, and later instances read it back, so the Id
 * stays the same across launches.
 */
using SynoNo.Core.Abstractions;
using SynoNo.Core.Extensions;
using System;
using Xamarin.Essentials;

namespace SynoNo.Services
{
    public class DeviceIdService : IDeviceIdService
    {
        const string DeviceIdKey = "DeviceId";

        public DeviceIdService()
        {
            if (Preferences.ContainsKey(DeviceIdKey))
            {
                // A stored value is used as it is, even when it is empty.
                Id = Preferences.Get(DeviceIdKey, "");
            }
            else
            {
                if (Id.IsNullOrWhiteSpace())
                {
                    // Generate a unique identifier for this device.
                    var newId = $"Fieldline|{Guid.NewGuid()}|{Guid.NewGuid()}".Md5Hash();
                    // The value is persisted before Id is set, so later instances take the branch
                    // above.
                    Preferences.Set(DeviceIdKey, newId);
                    Id = newId;
                }
            }
        }

        public string Id { get; set; }
    }
}
