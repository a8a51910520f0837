/*
 * Holds a single path setting as a string, with no check on its form.
 */
namespace DrariVan.Models
{
    public class PHP_API
    {
        public string PHP_APIPath { get; set; }
    }
}
