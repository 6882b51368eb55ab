/*
 * Serves three views with no model; About and Contact each pass a short message through ViewBag,
 * while Index passes nothing.
 */
namespace LORVAFEN.Web.Controllers
{
    using System;
    using System.Web;
    using System.Web.Mvc;

    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }

        public ActionResult About()
        {
            ViewBag.Message = "Your application description page.";

            return View();
        }

        public ActionResult Contact()
        {
            ViewBag.Message = "Contact me using below...";

            return View();
        }
    }
}
