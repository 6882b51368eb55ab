/*
 * Runs ConverterController's TableToModel and ModelToTable actions on literal input and checks the
 * exact text placed in the returned view model. Each call gets a new controller, so no state
 * carries between checks. Expected text is joined with the platform newline, so the output does
 * not keep the input's \r\n or \n line endings.
 */
namespace LORVAFEN.Web.Tests
{
    using System;
    using System.Web.Mvc;

    using BrameNix.Web.Models;
    using LORVAFEN.Web.Controllers;

    using Xunit;

    public class ConverterControllerTests
    {
        private static readonly string NL = Environment.NewLine;

        /// <summary>
        /// Calls one action on a new controller and unwraps the view model; if the action returns
        /// anything but a ViewResult, the cast throws and the test fails.
        /// </summary>
        private static ConverterModel Post(Func<ConverterController, ConverterModel, ActionResult> action, ConverterModel model)
        {
            return (ConverterModel)((ViewResult)action(new ConverterController(), model)).Model;
        }

        [Fact]
        public void TableToModelWritesTheAnnotationsThatTheFlagsAskFor()
        {
            // Tab-separated rows give a name, an SQL type and a third column; the blank middle
            // line yields no property, and WithNewLine adds an empty line after each property.
            string rows = "Id\tint\tUnchecked\r\n\r\nFirstName\tnvarchar(50)\tChecked\r\n";
            ConverterModel model = new ConverterModel { Input = rows, DisplayAttribute = true, RequiredAttribute = true, StringLengthAttribute = true, WithNewLine = true };

            // Id, marked Unchecked, gets Required, and FirstName, marked Checked, does not; with
            // Display on, the name is split at its capital into "First Name" and the Required
            // message gains the {0} placeholder.
            Assert.Equal(
                "[Display(Name = \"Id\")]" + NL + "[Required(ErrorMessage = \"{0} is Required\")]" + NL + "public int Id { get; set; }" + NL + NL
                + "[Display(Name = \"First Name\")]" + NL + "[StringLength(50, ErrorMessage = \"Maximum length is {1}\")]" + NL + "public string FirstName { get; set; }" + NL + NL,
                Post((c, m) => c.TableToModel(m), model).Output);
        }

        [Fact]
        public void TableToModelWithFlagsOffKeepsRequiredAndMakesNullableTypes()
        {
            // "Short" has no third column and produces nothing; "Checked" turns int into int?, and
            // nvarchar(MAX) yields no StringLength.
            string rows = "Name\tvarchar(20)\tUnchecked\nAge\tint\tChecked\nNote\tnvarchar(MAX)\tChecked\nShort\tint\n";
            ConverterModel model = new ConverterModel { Input = rows, StringLengthAttribute = true };

            // With Display off, no Display attribute is written and Required uses the plain
            // "Required" message; varchar(20) gives StringLength(20).
            Assert.Equal(
                "[Required(ErrorMessage = \"Required\")]" + NL + "[StringLength(20, ErrorMessage = \"Maximum length is {1}\")]" + NL + "public string Name { get; set; }" + NL
                + "public int? Age { get; set; }" + NL + "public string Note { get; set; }" + NL,
                Post((c, m) => c.TableToModel(m), model).Output);
        }

        [Fact]
        public void TableToModelWithInvalidModelStateReturnsAFreshModel()
        {
            ConverterController controller = new ConverterController();
            // Marks ModelState invalid so the action takes its error branch; the posted values
            // must then be dropped, not echoed back.
            controller.ModelState.AddModelError("Input", "Table Coloumn is Required");

            ConverterModel model = (ConverterModel)((ViewResult)controller.TableToModel(new ConverterModel { Input = " ", DisplayAttribute = true })).Model;

            Assert.Null(model.Input);
            Assert.Null(model.Output);
            Assert.False(model.DisplayAttribute);
        }

        [Fact]
        public void ModelToTableWritesCreateTable()
        {
            string entity = "public class Customer\r\n{\r\n    // Key\r\n    [Key]\r\n    public int Id { get; set; }\r\n"
                + "    [Required(ErrorMessage = \"Required\")]\r\n    [StringLength(50)]\r\n    public string Name { get; set; }\r\n"
                + "    [Required]\r\n    public string Code { get; set; }\r\n    [MaxLength(LongName)]\r\n    public string Note { get; set; }\r\n    public DateTime? Born { get; set; }\r\n"
                + "    public virtual ICollection<Order> Orders { get; set; }\r\n}\r\n";

            // The [Key] int becomes an identity primary key and Required adds not null. A string
            // with StringLength keeps its length, and one without a numeric length becomes
            // nvarchar(MAX). The virtual collection and the comment line give no column, and the
            // last column keeps its trailing comma.
            Assert.Equal(
                "CREATE TABLE Customer" + NL + "( " + NL + "   Id int not null IDENTITY(1,1) PRIMARY KEY," + NL + "   Name nvarchar(50) not null," + NL
                + "   Code nvarchar(MAX) not null," + NL + "   Note nvarchar(MAX)," + NL + "   Born datetime," + NL + ")",
                Post((c, m) => c.ModelToTable(m), new ConverterModel { Input = entity, DisplayAttribute = true }).Output);
            // With DisplayAttribute off, the same StringLength column becomes varchar instead of
            // nvarchar.
            Assert.Contains("   Name varchar(50) not null," + NL, Post((c, m) => c.ModelToTable(m), new ConverterModel { Input = entity }).Output);
        }

        [Fact]
        public void ModelToTableTakesTheTableNameFromTableAttributeThenFromTheClass()
        {
            string property = "{\n[Key]\npublic Guid Id { get; set; }\n}";

            // A [Table] name wins over the class name; otherwise a base-class list after the colon
            // is dropped, with or without a space before the colon.
            Assert.StartsWith("CREATE TABLE Orders" + NL, Post((c, m) => c.ModelToTable(m), new ConverterModel { Input = "[Table(\"Orders\")]\npublic class Order\n" + property }).Output);
            Assert.StartsWith("CREATE TABLE Order" + NL, Post((c, m) => c.ModelToTable(m), new ConverterModel { Input = "public class Order : EntityBase\n" + property }).Output);
            Assert.StartsWith("CREATE TABLE Order" + NL, Post((c, m) => c.ModelToTable(m), new ConverterModel { Input = "public class Order: EntityBase\n" + property }).Output);
        }

        [Fact]
        public void ModelToTableAsksForInputWhenEmpty()
        {
            // Null input puts a prompt in Message and leaves Output null.
            ConverterModel model = Post((c, m) => c.ModelToTable(m), new ConverterModel());

            Assert.Equal("Enter Class or Entity Model Properties", model.Message);
            Assert.Null(model.Output);
        }
    }
}
