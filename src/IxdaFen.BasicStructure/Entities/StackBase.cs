/*
 * Stack record without boxes, whose order value carries validation attributes.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace IxdaFen.BasicStructure.Entities
{
    public class StackBase
    {
        public Guid Id { get; set; }

        public int Number { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// These attributes take effect only when a DataAnnotations validator runs. Range then
        /// rejects the default 0 and anything above 1000, and Required cannot fail on a
        /// non-nullable int.
        /// </summary>
        [Required]
        [Range(1,1000, ErrorMessage = "OrderBy invalid (1-1000).")]
        public int OrderBy { get; set; }
        public int Type { get; set; }
        public string Options { get; set; }

        public StackBase()
        {
        }
        
    }
}
