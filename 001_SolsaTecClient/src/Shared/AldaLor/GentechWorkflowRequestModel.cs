/*
 * Carries the fields of a workflow request form and validates them with data annotations.
 * Workgroup, ticket type and details are required, and details are capped at 2048 characters.
 * Phone and email are checked for format only when they have a value.
 */
using System.ComponentModel.DataAnnotations;

namespace SolsaTec.Client.Shared.AldaLor
{
    public class GentechWorkflowRequestModel
    {
        private string _phone;
        private string _email;

        [Required(ErrorMessage = "Workgroup is required.")]
        public string Workgroup { get; set; }
        [Required(ErrorMessage = "Ticket Type is required.")]
        public string TicketType { get; set; }
        [Required(ErrorMessage = "Request details are required.")]
        [StringLength(2048, ErrorMessage = "Details are too long.")]
        public string Details { get; set; }
        [RegularExpression(@"^?\(?\d{3}?\)??-??\(?\d{3}?\)??-??\(?\d{4}?\)??-?$", ErrorMessage = "Please enter a valid phone number.")]
        public string Phone { get => _phone; set => _phone = string.IsNullOrWhiteSpace(value) ? null : value; }
        public string Ext { get; set; }
        [EmailAddress(ErrorMessage = "Please enter a valid email address.")]
        public string Email { get => _email; set => _email = string.IsNullOrWhiteSpace(value) ? null : value; }
        public int FileCount { get; set; }
        public int ClientId { get; set; }
        public int CustodianAccountId { get; set; }
    }
}
