/*
 * Holds two connection settings as plain strings, with no checking or defaults.
 */
namespace DrariVan.Models
{
    public class ConnectionStringModels
    {
        public string LogicProcessorNode { get; set; }
        public string LocalConnection { get; set; }
    }
}
