/*
 * Holds named configuration items for one nemoId and reads or writes them by name. GetConfigByName
 * does a linear search. The typed GetValueByName parses the matching value and turns any failure
 * into null. SetValueByName updates every item with that name, or appends a new one, but only when
 * config is not null.
 */
using System;
using System.Linq;

namespace VellaLix.Module.RestAPI
{
    public class FeatureProvisionItem
    {
        public string name;
        public string value;
        public bool reboot;
        public string type;
    }

    public class FeatureProvision
    {
        public long nemoId;

        public FeatureProvisionItem[] config;

        /// <summary>
        /// Returns the first item whose name matches exactly, with case counted, or null when
        /// config is null or nothing matches.
        /// </summary>
        public FeatureProvisionItem GetConfigByName(string name)
        {
            if (config != null)
            {
                foreach (FeatureProvisionItem item in config)
                {
                    if (item.name == name)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        private string GetValueByName(string name)
        {
            FeatureProvisionItem item = GetConfigByName(name);
            return item != null ? item.value : null;
        }

        public bool SetValueByName(FeatureProvisionItem item)
        {
            return SetValueByName(item.name, item.value, item.reboot);
        }

        /// <summary>
        /// Updates every item with a matching name, not just the first. Example: ("x", 5) stores
        /// "5", and true stores "True". Returns false, changing nothing, when config is null.
        /// </summary>
        public bool SetValueByName(string name, object val, bool reboot = false)
        {
            if (config != null)
            {
                bool find = false;
                foreach (FeatureProvisionItem item in config)
                {
                    if (item.name == name)
                    {
                        item.value = val.ToString();
                        item.reboot = reboot;
                        find = true;
                    }
                }
                if (!find)
                {
                    FeatureProvisionItem item = new FeatureProvisionItem()
                    {
                        name = name,
                        value = val.ToString(),
                        reboot = reboot
                    };
                    // Arrays cannot grow, so the new item is added through a list and config is
                    // replaced by a new array. The new item's type stays null.
                    var configList = config.ToList();
                    configList.Add(item);
                    config = configList.ToArray();
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// A missing name, a parse failure or a type other than bool, int or string all return
        /// null. bool.Parse accepts the "True" that SetValueByName writes.
        /// </summary>
        public object GetValueByName(string name, Type type)
        {
            try
            {
                if (type == typeof(bool))
                {
                    return bool.Parse(GetValueByName(name));
                }
                else if (type == typeof(int))
                {
                    return int.Parse(GetValueByName(name));
                }
                else if (type == typeof(string))
                {
                    return GetValueByName(name);
                }
            }
            catch (Exception) { }
            return null;
        }
    }
}
