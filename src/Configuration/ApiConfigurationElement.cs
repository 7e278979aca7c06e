/*
 * Input shape for one API entry: its name, its base address and the scope it needs, all of which
 * AddApi checks.
 */
using System.Net.Http;

namespace Profile.Core.ApiIntegration.Configuration
{
    public class ApiConfigurationElement
    {
        public string Name { get; set; }
        public string BaseAddress { get; set; }
        public string Scope { get; set; }
    }
}
