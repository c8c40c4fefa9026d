/*
 * Immutable record pairing an object's name and layer with one property name and its value, all as
 * strings.
 */
namespace EvnoTec.ZaldeLix.MidaVex.Models
{
    public class ExtractedRecord
    {
        public ExtractedRecord(string name, string layer, string property, string value)
        {
            Name = name;
            Layer = layer;
            Property = property;
            Value = value;
        }

        public string Name { get; }

        public string Layer { get; }

        public string Property { get; }

        public string Value { get; }
    }
}
