/*
 * Named API base address and scope, with the URI held as a parsed Uri.
 */
using System;

namespace Profile.Core.ApiIntegration.Configuration
{
    public class ApiIntegrationBaseUri
    {
        public string Name { get; set; }
        public Uri Uri { get; set; }
        public string Scope { get; set; }
    }
}
