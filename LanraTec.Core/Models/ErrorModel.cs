/*
 * Carries an error reply's HTTP status code together with its name, message and code text.
 */
namespace LanraTec.Core.Models
{
    public class ErrorModel
    {
        public int StatusCode { get; set; }
        public string Name { get; set; }
        public string Message { get; set; }
        public string Code { get; set; }
    }
}
