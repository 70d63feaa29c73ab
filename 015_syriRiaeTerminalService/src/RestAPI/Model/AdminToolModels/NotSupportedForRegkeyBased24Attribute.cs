using System;

namespace syriRia.eTerminalService.RestAPI.Model.AdminToolModels
{
    /// <summary>
    /// Marks an admin-tool settings page or model that installations configured by the older registry-key based
    /// setup (2.4) do not support.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class NotSupportedForRegkeyBased24Attribute : Attribute
    {
    }
}
