using EvnoTec.ZaldeLix.DatabaseServices;

namespace EvnoTec.ZaldeLix.MidaVex
{
    /// <summary>
    /// A wrapper class to contain only unit-related database information.
    /// </summary>
    public struct MidaVexUnitSet
    {
        public int Lunits;
        public int Luprec;
        public int Aunits;
        public int Auprec;
        public UnitsValue Insunits;
        public byte LightingUnits;

        /// <summary>
        /// Create a MidaVexUnitSet instance from a database object.
        /// </summary>
        /// <param name="db">The database to grab unit info from.</param>
        /// <returns>A MidaVexUnitSet instance.</returns>
        public static MidaVexUnitSet GetUnitSet(Database db)
        {
            // A null database gives an all-default set.
            if ((object)db == null)
                return new MidaVexUnitSet();
            return new MidaVexUnitSet()
            {
                Lunits = db.Lunits,
                Luprec = db.Luprec,
                Aunits = db.Aunits,
                Auprec = db.Auprec,
                Insunits = db.Insunits,
                LightingUnits = db.LightingUnits
            };
        }

        /// <summary>
        /// Compare whether two MidaVexUnitSet instance are describing a set of essentially same units.
        /// </summary>
        /// <param name="lus">One side of the MidaVexUnitSet instance to compare to.</param>
        /// <param name="rus">The other side of the MidaVexUnitSet instance to compare to.</param>
        /// <returns>true if two sets of unit are equal, false otherwise.</returns>
        public static bool Equal(MidaVexUnitSet lus, MidaVexUnitSet rus)
        {
            // All six fields must match. It is a field-by-field check, with no allowance for units
            // that are equivalent.
            return lus.Lunits == rus.Lunits && lus.Luprec == rus.Luprec && (lus.Aunits == rus.Aunits && lus.Auprec == rus.Auprec) && (lus.Insunits == rus.Insunits && lus.LightingUnits == rus.LightingUnits);
        }
    }
}
