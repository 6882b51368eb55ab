/*
 * Holds the state of both converter forms: Input is the pasted source text, Output the generated
 * text, Message a notice, and four boolean flags steer what the conversion writes.
 */
namespace BrameNix.Web.Models
{
    using System;
    using System.Web;

    using System.ComponentModel.DataAnnotations;

    public class ConverterModel
    {
        [Display(Name = "Display Attribute")]
        public bool DisplayAttribute { get; set; }

        [Display(Name = "Required Attribute")]
        public bool RequiredAttribute { get; set; }

        [Display(Name = "String Length Attribute")]
        public bool StringLengthAttribute { get; set; }

        /// <summary>
        /// Because of [Required], null, empty or whitespace-only input makes ModelState invalid.
        /// </summary>
        [Display(Name = "Table Coloumn")]
        [Required(ErrorMessage = "{0} is Required")]
        public string Input { get; set; }

        [Display(Name = "Entity Model")]
        public string Output { get; set; }

        public string Message { get; set; }

        public bool WithNewLine { get; set; }
    }
}
