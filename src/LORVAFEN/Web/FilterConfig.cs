/*
 * Adds HandleErrorAttribute to the global filters, so MVC error handling covers every controller
 * action.
 */
namespace LORVAFEN.Web
{
    using System.Web;
    using System.Web.Mvc;

    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }
    }
}
