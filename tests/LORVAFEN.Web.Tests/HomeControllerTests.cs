/*
 * Checks that HomeController's three actions return views and that About and Contact set fixed
 * texts in ViewBag.Message.
 */
namespace LORVAFEN.Web.Tests
{
    using System.Web.Mvc;

    using LORVAFEN.Web.Controllers;

    using Xunit;

    public class HomeControllerTests
    {
        [Fact]
        public void AboutAndContactSetTheirMessages()
        {
            HomeController controller = new HomeController();

            // Index is checked only for its result type; its ViewBag is not inspected.
            Assert.IsType<ViewResult>(controller.Index());
            Assert.Equal("Your application description page.", ((ViewResult)controller.About()).ViewBag.Message);
            Assert.Equal("Contact me using below...", ((ViewResult)controller.Contact()).ViewBag.Message);
        }
    }
}
