/*
 * Wraps one JSON text value as a string without parsing it.
 */
namespace DrariVan.Models
{
    public class tempClass
    {
        public string InputJson { get; set; }
    }
}
