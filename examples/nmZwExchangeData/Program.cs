// Example of the nmZwExchangeData library: fills a layer and a colour context from the command line and reads them back.
// Usage: nmZwExchangeDataExample [layer=NAME[,frozen][,locked]]... [color=NAME:R,G,B]... [curlayer=N] [curcolor=N]
using System;
using nmZwExchangeData;

static class Program
{
    static int Main(string[] args)
    {
        ZwLayerInfoCtx layers = new ZwLayerInfoCtx();
        ZwColorComboInfoCtx colors = new ZwColorComboInfoCtx();
        foreach (string arg in args)
        {
            int eq = arg.IndexOf('=');
            // An argument without '=' becomes a key with an empty value. So a bare "layer" adds a
            // layer with an empty name, while any other bare word ends in the usage message.
            string key = eq < 0 ? arg : arg.Substring(0, eq), value = eq < 0 ? "" : arg.Substring(eq + 1);
            if (key == "layer")
            {
                string[] parts = value.Split(',');
                ZwLayerInfo layer = new ZwLayerInfo();
                layer.setName(parts[0]);
                // Flags count only after the name, at an index above 0. So "layer=frozen" adds a
                // layer named frozen that is not frozen, while "layer=Walls,frozen,locked" sets
                // both flags.
                layer.setIsFrozen(Array.IndexOf(parts, "frozen") > 0);
                layer.setIsLocked(Array.IndexOf(parts, "locked") > 0);
                layers.Records.Add(layer);
            }
            else if (key == "color")
            {
                // "color=Red:255,0,0" gives the name Red and rgb 255, 0, 0. A value without ':' or
                // with fewer than three numbers throws IndexOutOfRangeException, and a number
                // above 255 makes byte.Parse throw OverflowException.
                string[] parts = value.Split(':');
                string[] rgb = parts[1].Split(',');
                ZwColorComboInfo color = new ZwColorComboInfo();
                color.setColorName(parts[0]);
                color.setRed(byte.Parse(rgb[0]));
                color.setGreen(byte.Parse(rgb[1]));
                color.setBlue(byte.Parse(rgb[2]));
                colors.Records.Add(color);
            }
            else if (key == "curlayer")
                layers.setCurSel(int.Parse(value));
            else if (key == "curcolor")
                colors.setCurSel(int.Parse(value));
            else
            {
                // Any other key stops the run with exit code 2 before anything is printed.
                Console.Error.WriteLine("usage: nmZwExchangeDataExample [layer=NAME[,frozen][,locked]]... [color=NAME:R,G,B]... [curlayer=N] [curcolor=N]");
                return 2;
            }
        }

        // Reads everything back through the contexts' own accessors, so the output shows what the
        // library kept, including the current selection set by curlayer and curcolor.
        Console.WriteLine("{0}: {1} records, current {2}", layers.ctxType(), layers.count(), layers.curSel());
        for (int i = 0; i < layers.count(); i++)
        {
            ZwLayerInfo layer = layers.Records[i];
            Console.WriteLine("  {0} {1} frozen={2} locked={3}", i, layer.name(), layer.isFrozen(), layer.isLocked());
        }
        Console.WriteLine("{0}: {1} records, current {2}", colors.ctxType(), colors.count(), colors.curSel());
        for (int i = 0; i < colors.count(); i++)
        {
            ZwColorComboInfo color = colors.Records[i];
            Console.WriteLine("  {0} {1} {2},{3},{4}", i, color.colorName(), color.red(), color.green(), color.blue());
        }
        return 0;
    }
}
