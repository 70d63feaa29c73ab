using Microsoft.AspNetCore.Mvc.Razor;
using System.Collections.Generic;

namespace syriRia.eTerminalService.Cockpit
{
    /// <summary>
    /// Keeps the view locations of the Razor engine as they are.
    /// </summary>
    public class ViewLocationExpander : IViewLocationExpander
    {
        public IEnumerable<string> ExpandViewLocations(ViewLocationExpanderContext context, IEnumerable<string> viewLocations)
        {
            return viewLocations;
        }

        public void PopulateValues(ViewLocationExpanderContext context)
        {
        }
    }
}
