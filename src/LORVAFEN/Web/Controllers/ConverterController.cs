/*
 * Converts text in two directions for MVC views. ModelToTable turns pasted C# class source into a
 * CREATE TABLE statement through GetTable, and TableToModel turns tab-separated column rows into
 * C# property declarations through GetModel. Each GET action preloads a ConverterModel with all
 * four option flags on, and each POST action fills Output or Message on the posted model and
 * renders it back to the same view. GetTable reads lines in order and carries attribute flags
 * forward until the next property line uses them, so an attribute must come before its property.
 * Lines that fail to parse are skipped by catch blocks.
 */
namespace LORVAFEN.Web.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.Mvc;

    using BrameNix.Web.Models;

    public class ConverterController : Controller
    {
        /// <summary>
        /// Shows the table-to-model form with every option flag switched on by default.
        /// </summary>
        public ActionResult TableToModel()
        {
            ConverterModel model = new ConverterModel();
            model.RequiredAttribute = true;
            model.StringLengthAttribute = true;
            model.DisplayAttribute = true;
            model.WithNewLine = true;
            return View(model);
        }

        [HttpPost]
        public ActionResult TableToModel(ConverterModel model)
        {
            // Input carries [Required], so empty or whitespace-only text fails here and the view
            // gets a fresh model without the posted text or flags; GetModel therefore never
            // receives empty input from this action.
            if (!ModelState.IsValid)
            {
                return View(new ConverterModel());
            }

            // GetModel sets Output on the same model, so the posted text and flags are shown again
            // with the result.
            model = this.GetModel(model);
            return View(model);
        }

        /// <summary>
        /// Shows the model-to-table form with the same default flags as TableToModel.
        /// </summary>
        public ActionResult ModelToTable()
        {
            ConverterModel model = new ConverterModel();
            model.RequiredAttribute = true;
            model.StringLengthAttribute = true;
            model.DisplayAttribute = true;
            model.WithNewLine = true;
            return View(model);
        }

        /// <summary>
        /// ValidateInput(false) turns off request validation so pasted class source with angle
        /// brackets, such as List&lt;Order&gt;, is accepted; no ModelState check is made, and
        /// GetTable reports empty input through Message instead.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult ModelToTable(ConverterModel model)
        {
            model = this.GetTable(model);
            return View(model);
        }

        /// <summary>
        /// Adds the spaces to sentence.
        /// </summary>
        /// <param name="text">
        /// The text.
        /// </param>
        /// <returns>
        /// The add spaces to sentence.
        /// </returns>
        private string AddSpacesToSentence(string text)
        {
            // Puts a space before each uppercase letter that doesn't already follow a space, e.g.
            // "FirstName" gives "First Name" and "ID" gives "I D"; null, empty or whitespace text
            // gives an empty string.
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }

            // Twice the length is enough even when every character after the first gets a space.
            StringBuilder newText = new StringBuilder(text.Length * 2);
            // The first character is copied as is, so a leading capital gets no space and the loop
            // can always look back at text[i - 1].
            newText.Append(text[0]);
            for (int i = 1; i < text.Length; i++)
            {
                if (char.IsUpper(text[i]) && text[i - 1] != ' ')
                {
                    newText.Append(' ');
                }

                newText.Append(text[i]);
            }

            return newText.ToString();
        }

        /// <summary>
        /// Gets the table.
        /// </summary>
        /// <param name="model">
        /// The model.
        /// </param>
        /// <returns>
        /// The get table.
        /// </returns>
        private ConverterModel GetTable(ConverterModel model)
        {
            // Collects one column definition per recognised property, in input order, for the
            // CREATE TABLE body.
            var outputlist = new List<string>();
            string data = model.Input;
            // Empty input gets a prompt in Message and leaves Output as posted.
            if (string.IsNullOrEmpty(data))
            {
                model.Message = "Enter Class or Entity Model Properties";
                return model;
            }

            // Pending state set by attribute lines and used by the next property line, which then
            // resets nextIsProperty, isRequired and isStringLength; isKey stays set, and
            // isKeyAdded limits the key clause to one column.
            bool nextIsProperty = false;
            bool isRequired = false;
            bool isStringLength = false;
            bool isKey = false;
            bool isKeyAdded = false;
            int stringLength = 0;

            
            string[] lines = data.Split('\n');
            string lstr = "";
            string lstr1 = "";
            // Set from a [Table("...")] attribute or, without one, from the first class
            // declaration.
            string tablename = "";

            for (int i = 0; i < lines.Length; i++)
            {
                // An unexpected exception skips only the current line.
                try
                {
                    lstr = lines[i].Replace("\r", "").Trim();

                    lstr = lines[i].Replace("\t", " ").Trim();
                    // lstr keeps single spaces, with tabs turned into spaces, for splitting into
                    // words, while lstr1 has all whitespace removed so patterns such as {get;set;}
                    // and [Required] match however the source is spaced.
                    lstr1 = Regex.Replace(lstr, @"\s+", "").Trim();
                    // Blank lines are skipped without touching the pending attribute state.
                    if (string.IsNullOrEmpty(lstr1))
                    {
                        continue;
                    }

                    try
                    {
                        if (lstr1[0] == '/')
                        {
                            if (lstr1[1] == '*' || lstr1[1] == '/')
                            {
                                continue;
                            }
                        }
                    }
                    catch
                    {
                        continue;
                    }
                    
                    // [Required] or [Required(...)] marks the next property not null; the line is
                    // consumed so it is never read as a property.
                    int reindex = lstr1.IndexOf("[Required(");
                    if (reindex >= 0 || lstr1.IndexOf("[Required]") >= 0)
                    {
                        isRequired = true;
                        continue;
                    }

                    // Reads the leading digits after the marker, e.g.
                    // "[StringLength(50,ErrorMessage=...)]" gives 50; no digits make int.Parse
                    // throw, digits running to the end of the line throw at the index, and either
                    // way the catch clears isStringLength.
                    int strindex = lstr1.IndexOf("[StringLength(");
                    if (strindex >= 0)
                    {
                        try
                        {
                            isStringLength = true;
                            string strlen = "";
                            int digitIndex = 0;
                            // Element 0 is the text after the marker only when the marker opens
                            // the line; with other text before it, element 0 is that text and the
                            // length is read from it instead.
                            string lengthText = lstr1.Split(new string[] { "[StringLength(" }, StringSplitOptions.RemoveEmptyEntries)[0];
                            while (true)
                            {
                                if (lengthText[digitIndex] >= '0' && lengthText[digitIndex] <= '9')
                                {
                                    strlen += lengthText[digitIndex].ToString();
                                    digitIndex++;
                                }
                                else
                                {
                                    break;
                                }
                            }

                            stringLength = int.Parse(strlen);
                        }
                        catch
                        {
                            isStringLength = false;
                        }
                        continue;
                    }

                    // [MaxLength(n)] is read the same way and sets the same pending length as
                    // [StringLength(n)].
                    strindex = lstr1.IndexOf("[MaxLength(");
                    if (strindex >= 0)
                    {
                        isStringLength = true;
                        try
                        {
                            string strlen = "";
                            int digitIndex = 0;
                            string lengthText = lstr1.Split(new string[] { "[MaxLength(" }, StringSplitOptions.RemoveEmptyEntries)[0];
                            while (true)
                            {
                                if (lengthText[digitIndex] >= '0' && lengthText[digitIndex] <= '9')
                                {
                                    strlen += lengthText[digitIndex].ToString();
                                    digitIndex++;
                                }
                                else
                                {
                                    break;
                                }
                            }

                            stringLength = int.Parse(strlen);
                        }
                        catch
                        {
                            isStringLength = false;
                        }
                        continue;
                    }


                    // [Key] or [Key(...)] marks the next property as the key column; only the
                    // first property marked this way gets the key clause.
                    reindex = lstr1.IndexOf("[Key]");
                    if (reindex >= 0)
                    {
                        isKey = true;
                        continue;
                    }

                    reindex = lstr1.IndexOf("[Key(");
                    if (reindex >= 0)
                    {
                        isKey = true;
                        continue;
                    }

                    // Any line containing "virtual" in any letter case is skipped and yields no
                    // column; this also matches inside names, e.g. a property called VirtualCount.
                    int index = lstr.ToLower().IndexOf("virtual");

                    if (index >= 0)
                    {
                        continue;
                    }

                    // A line counts as a property only if its whitespace-free form contains
                    // {get;set;}, {get;} or {set;}, so { get; private set; } does not match; other
                    // lines only reach the table name check.
                    int vindex = lstr1.IndexOf("{get;set;}");
                    if (vindex >= 0)
                    {
                        nextIsProperty = true;
                    }
                    else
                    {
                        vindex = lstr1.IndexOf("{get;}");
                        if (vindex >= 0)
                        {
                            nextIsProperty = true;
                        }
                        else
                        {
                            vindex = lstr1.IndexOf("{set;}");
                            if (vindex >= 0)
                            {
                                nextIsProperty = true;
                            }
                        }
                    }

                    if (nextIsProperty)
                    {
                        string[] words = new string[3];
                        // Splitting on spaces before "{" expects "modifier type name", e.g.
                        // "public int Id" gives words = public, int, Id.
                        string[] tokens = lstr.Split('{')[0].Trim().Split(' ');
                        int k = 0;
                        foreach (string s in tokens)
                        {
                            if (!string.IsNullOrEmpty(s.Trim()))
                            {
                                // More than three words overflow the array; the outer catch then
                                // drops the line silently.
                                words[k] = s.Trim();
                                k += 1;
                            }
                        }

                        // words[1] is the declared type, lowercased so Int64, Boolean or DateTime
                        // match the cases below.
                        string propertyType = words[1].Trim().ToLower();
                        // For types other than string, a '?' anywhere on the line makes the column
                        // nullable and overrides a pending [Required], e.g. "public int? Age"
                        // gives "Age int" and "public int Age" gives "Age int not null"; strings
                        // follow only a pending [Required].
                        int nindex = lstr.IndexOf("?");
                        if (propertyType != "string")
                        {
                            if (nindex >= 0)
                            {
                                isRequired = false;
                                propertyType = propertyType.Replace("?", "").Trim();
                            }
                            else
                            {
                                isRequired = true;
                            }
                        }

                        // words[2] is the property name, used unchanged as the column name.
                        string col = words[2].Trim();
                        string typ = "";
                        // Maps lowercased C# type names to SQL Server types; a type not listed,
                        // such as int32 or a class name, leaves typ empty and the column is
                        // written without a type.
                        switch (propertyType)
                        {
                            case "string":
                                typ = "nvarchar";
                                break;
                            case "int":
                                typ = "int";
                                break;
                            case "int64":
                            case "long":
                                typ = "bigint";
                                break;
                            case "int16":
                                typ = "smallint";
                                break;
                            case "byte[]":
                                typ = "binary";
                                break;
                            case "bool":
                            case "boolean":
                                typ = "bit";
                                break;
                            case "char":
                                typ = "char(1)";
                                break;
                            case "datetime":
                                typ = "datetime";
                                break;
                            case "datetimeoffset":
                                typ = "datetimeoffset";
                                break;
                            case "decimal":
                                typ = "decimal(18,0)";
                                break;
                            case "float":
                            case "double":
                                typ = "float";
                                break;
                            case "single":
                                typ = "real";
                                break;
                            case "object":
                                typ = "sql_variant";
                                break;
                            case "timespan":
                                typ = "time";
                                break;
                            case "byte":
                                typ = "tinyint";
                                break;
                            case "guid":
                                typ = "uniqueidentifier";
                                break;
                            case "xml":
                                typ = "xml";
                                break;
                        }

                        // String columns become nvarchar when DisplayAttribute is set and varchar
                        // otherwise, sized by the pending length or MAX, e.g. [StringLength(50)]
                        // before "public string Name" gives "Name nvarchar(50)".
                        if (typ == "nvarchar" || typ == "varchar")
                        {
                            if (model.DisplayAttribute)
                            {
                                typ = "nvarchar";
                            }
                            else
                            {
                                typ = "varchar";
                            }

                            if (isStringLength)
                            {
                                typ = typ + "(" + stringLength.ToString() + ")";
                            }
                            else
                            {
                                typ = typ + "(MAX)";
                            }
                        }


                        // Parts are appended in a fixed order: name and type, then not null, then
                        // the key clause.
                        string definition = col + " " + typ;
                        if (isRequired)
                        {
                            definition += " not null";
                        }

                        // The first key column gets IDENTITY(1,1) only when its type is int, so
                        // [Key] over "public int Id { get; set; }" gives "Id int not null
                        // IDENTITY(1,1) PRIMARY KEY", while a Guid key gives "Id uniqueidentifier
                        // not null PRIMARY KEY".
                        if (isKey)
                        {
                            if (!isKeyAdded)
                            {
                                if (typ == "int")
                                {
                                    definition += " IDENTITY(1,1) PRIMARY KEY";
                                }
                                else
                                {
                                    definition += " PRIMARY KEY";
                                }

                                isKeyAdded = true;
                            }
                        }

                        // Resetting the per-property flags stops the next property inheriting
                        // required or length settings; isKey and stringLength are left as they
                        // are.
                        outputlist.Add(definition);
                        nextIsProperty = false;
                        isRequired = false;
                        isStringLength = false;
                    }
                    // Runs for every line that gets this far, property lines included; a parse
                    // failure leaves tablename as it was.
                    try
                    {
                        // Reads the quoted name from the whitespace-free line, e.g.
                        // [Table("Orders")] gives Orders, overwriting any name taken from a class
                        // line.
                        int tindex = lstr1.IndexOf("[Table(");
                        if (tindex >= 0)
                        {
                            string temp = lstr1.Split(new string[] { "[Table(\"" }, StringSplitOptions.RemoveEmptyEntries)[0];
                            tablename = temp.Split(new string[] { "\")]" }, StringSplitOptions.RemoveEmptyEntries)[0];
                        }
                        else
                        {
                            // A class declaration sets the name only while none is set, so the
                            // first class found wins; the match on "class" is case-sensitive.
                            tindex = lstr.IndexOf("class");
                            if (tindex >= 0 && string.IsNullOrEmpty(tablename))
                            {
                                // Taken from the spaced line, so "public class Order : Base"
                                // and "public class Order: Base" yield "Order".
                                string temp = lstr.Split(new string[] { "class" }, StringSplitOptions.RemoveEmptyEntries)[1].Trim();
                                tablename = temp.Split(new string[] { " ", ":" }, StringSplitOptions.RemoveEmptyEntries)[0];
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                catch
                {

                }
            }

            // With no recognised property, Output becomes an empty string.
            string final = "";
            if (outputlist.Count > 0)
            {
                // Without a table name, the literal TableName is written in its place.
                if (string.IsNullOrEmpty(tablename))
                {
                    final = "CREATE TABLE TableName " + Environment.NewLine + "( " + Environment.NewLine;
                }
                else
                {
                    final = "CREATE TABLE " + tablename.Trim() + Environment.NewLine + "( " + Environment.NewLine;
                }

                // Each definition is indented three spaces and followed by a comma and a newline,
                // the last one included, before the closing parenthesis.
                foreach (string definition in outputlist)
                {
                    final = final + "   " + definition + "," + Environment.NewLine;
                }
                final = final + ")";
            }

            model.Output = final;

            return model;
        }

        /// <summary>
        /// Gets the model.
        /// </summary>
        /// <param name="model">
        /// The model.
        /// </param>
        /// <returns>
        /// The get model.
        /// </returns>
        private ConverterModel GetModel(ConverterModel model)
        {
            // Returns null for empty input; otherwise returns the same model with Output set.
            string data = model.Input;
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }

            // Rows are split on '\n' only, so a '\r' from Windows line endings stays at the end of
            // each row's last cell.
            string[] split = data.Split('\n');
            string outdata = "";
            string txt = "";
            // An exception anywhere in the loop ends it, and Output keeps the properties built
            // before the failing row.
            try
            {
                foreach (string row in split)
                {
                    if (!string.IsNullOrEmpty(row))
                    {
                        // Each row needs at least three tab-separated cells; a shorter row, such
                        // as a blank line, is skipped.
                        string[] words = row.Split('\t');
                        if (words.Length < 3)
                        {
                            continue;
                        }

                        // txt builds the declaration for one row, while outdata gathers attributes
                        // and declarations for all rows in input order.
                        txt = "public ";
                        // The second cell holds the SQL type; an empty type cell skips the row.
                        string word = words[1];
                        if (!string.IsNullOrEmpty(word))
                        {
                            string sqlType = word;
                            try
                            {
                                // Drops any size suffix, so "nvarchar(50)" is matched as
                                // "nvarchar"; the match below is case-sensitive, so "NVARCHAR(50)"
                                // finds no case.
                                sqlType = word.Split('(')[0];
                            }
                            catch
                            {
                            }

                            string type = "";
                            // Maps SQL Server type names to C# type names; an unlisted type leaves
                            // type empty and the declaration is written without a type.
                            switch (sqlType)
                            {
                                case "bigint":
                                    type = "Int64";
                                    break;
                                case "int":
                                    type = "int";
                                    break;
                                case "smallint":
                                    type = "Int16";
                                    break;
                                case "binary":
                                case "image":
                                case "rowversion":
                                case "timestamp":
                                case "varbinary":
                                    type = "byte[]";
                                    break;
                                case "bit":
                                    type = "bool";
                                    break;
                                case "char":
                                    type = "char";
                                    break;
                                case "datetime":
                                case "date":
                                case "datetime2":
                                case "smalldatetime":
                                    type = "DateTime";
                                    break;
                                case "datetimeoffset":
                                    type = "DateTimeOffset";
                                    break;
                                case "decimal":
                                case "money":
                                case "numeric":
                                case "smallmoney":
                                    type = "decimal";
                                    break;
                                case "float":
                                    type = "double";
                                    break;
                                case "nchar":
                                case "nvarchar":
                                case "ntext":
                                case "text":
                                case "varchar":
                                    type = "string";
                                    break;
                                case "real":
                                    type = "Single";
                                    break;
                                case "sql_variant":
                                    type = "Object";
                                    break;
                                case "time":
                                    type = "TimeSpan";
                                    break;
                                case "tinyint":
                                    type = "byte";
                                    break;
                                case "uniqueidentifier":
                                    type = "Guid";
                                    break;
                                case "xml":
                                    type = "Xml";
                                    break;
                            }

                            // A third cell equal to Unchecked, with or without a trailing '\r',
                            // marks the column required; any other value makes it optional.
                            if (words[2] == "Unchecked\r" || words[2] == "Unchecked")
                            {
                                // required
                                string name = words[0].Trim();
                                // The display name is the first cell with spaces put before
                                // capitals, e.g. "FirstName" gives "First Name".
                                name = this.AddSpacesToSentence(name);
                                if (model.DisplayAttribute)
                                {
                                    outdata = outdata + "[Display(Name = \"" + name + "\")]" + Environment.NewLine;
                                }

                                // The declaration is built here but appended after the attributes,
                                // so each property reads Display, Required, StringLength, then the
                                // declaration.
                                txt += type;
                                txt = txt + " " + words[0].Trim();
                                txt = txt + " { get; set; }" + Environment.NewLine;

                                // A required column always gets a [Required] attribute;
                                // RequiredAttribute only picks between the two message texts.
                                if (model.RequiredAttribute)
                                {
                                    outdata = outdata + "[Required(ErrorMessage = \"{0} is Required\")]" + Environment.NewLine;
                                }
                                else
                                {
                                    outdata = outdata + "[Required(ErrorMessage = \"Required\")]" + Environment.NewLine;
                                }

                                // The length comes from the size in parentheses, e.g.
                                // "nvarchar(50)" gives [StringLength(50, ...)]; "nvarchar(MAX)"
                                // fails int.Parse, a type without parentheses fails the index, and
                                // either way no attribute is added.
                                if (type == "string")
                                {
                                    if (model.StringLengthAttribute)
                                    {
                                        try
                                        {
                                            int length = int.Parse(word.Split('(')[1].Split(')')[0]);
                                            string attribute = "[StringLength(" + length.ToString() + ", ErrorMessage = \"Maximum length is {1}\")]";
                                            outdata = outdata + attribute + Environment.NewLine;
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }

                                outdata += txt;
                                // WithNewLine adds a blank line after each property.
                                if (model.WithNewLine)
                                {
                                    outdata += Environment.NewLine;
                                }
                            }
                            else
                            {
                                // not required
                                if (model.DisplayAttribute)
                                {
                                    string name = words[0].Trim();
                                    name = this.AddSpacesToSentence(name);
                                    outdata = outdata + "[Display(Name = \"" + name + "\")]" + Environment.NewLine;
                                }

                                // Optional non-string columns become nullable, e.g.
                                // "Age\tint\tChecked" gives "public int? Age { get; set; }";
                                // optional strings stay plain and may get a StringLength attribute
                                // as in the required case.
                                if (type != "string")
                                {
                                    txt = txt + type + "?";
                                }
                                else
                                {
                                    txt += type;
                                    try
                                    {
                                        if (model.StringLengthAttribute)
                                        {
                                            int length = int.Parse(word.Split('(')[1].Split(')')[0]);
                                            string attribute = "[StringLength(" + length.ToString() + ", ErrorMessage = \"Maximum length is {1}\")]";
                                            outdata = outdata + attribute + Environment.NewLine;
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }

                                // The declaration follows any Display and StringLength attributes
                                // already added to outdata.
                                txt = txt + " " + words[0].Trim();
                                txt = txt + " { get; set; }" + Environment.NewLine;
                                outdata += txt;
                                if (model.WithNewLine)
                                {
                                    outdata += Environment.NewLine;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {

            }
            
            model.Output = outdata;

            return model;
        }
    }
}
