/*
 * Immutable grid row holding a count together with name, line weight, line type and layer strings,
 * all set once through the constructor.
 */
namespace EvnoTec.ZaldeLix.MidaVex.Models
{
    public class OptimizedDataRow
    {
        public OptimizedDataRow(int count, string name, string lineWeight, string lineType, string layer)
        {
            Count = count;
            Name = name;
            LineWeight = lineWeight;
            LineType = lineType;
            Layer = layer;
        }
        
        public int Count { get; }

        public string Name { get; }

        public string LineWeight { get; }

        public string LineType { get; }

        public string Layer { get; }
    }
}
