/*
 * Holds the settings of one column in a refined data view: names, formula, filter, current and
 * original format, flags, subtotal mode and combine mode. Changes to the combine mode go through
 * the internal CombineModeChanging and CombineModeChanged events, which let a listener veto a
 * change and then learn of it. WriteXml writes each setting as its own child element, with enums
 * stored as integers. ReadXml reads those elements back by name in any order, so the two methods
 * must use the same element names.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;

namespace EvnoTec.ZaldeLix.MidaVex
{
    public class MidaVexRefineDataColumn : IXmlSerializable
    {
        public string GlobalName
        {
            get
            {
                return m_globalName;
            }
            set
            {

                m_globalName = value;
            }
        }

        public string DisplayName
        {
            get
            {
                return m_displayName;
            }
            set
            {
                m_displayName = value;
            }
        }

        public string Formula
        {
            get
            {
                return m_formula;
            }

            set
            {
                m_formula = value;
            }
        }

        public string DisplayedFormula
        {
            get
            {
                return m_displayedFormula;
            }

            set
            {
                m_displayedFormula = value;
            }
        }

        public string Filter
        {
            get
            {
                return m_filter;
            }

            set
            {
                m_filter = value;
            }
        }

        public MidaVexFormatInfo FormatInfo
        {
            get
            {
                return m_formatInfo;
            }

            set
            {
                m_formatInfo = value;
            }
        }

        public MidaVexFormatInfo OriginalFormatInfo
        {
            get
            {
                return m_orignalFormatInfo;
            }

            set
            {
                m_orignalFormatInfo = value;
            }
        }

        public MidaVexColumnFlags Flags
        {
            get
            {
                return m_flags;
            }

            set
            {
                m_flags = value;
            }
        }

        /// <summary>
        /// Visibility is stored only as the Hidden bit of Flags; the getter is true when that bit
        /// is clear.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return 0 == (Flags & MidaVexColumnFlags.Hidden);
            }

            set
            {
                if(value)
                {
                    // Only the Hidden bit is cleared or set, so other flags survive; Hidden plus
                    // one other flag becomes just that other flag when the column is made visible.
                    Flags &= ~MidaVexColumnFlags.Hidden;
                }
                else
                {
                    Flags |= MidaVexColumnFlags.Hidden;
                }

            }
        }

        public MidaVexSubTotalMode SubTotalMode
        {
            get
            {
                return m_subTotalMode;
            }
            set
            {
                m_subTotalMode = value;
            }
        }

        public MidaVexCombineMode CombineMode
        {
            get
            {
                return m_combineMode;
            }

            set
            {
                // Setting the current value returns early, so neither event fires.
                if(m_combineMode == value)
                {
                    return;
                }
                MidaVexCombineMode oldCombineMode = m_combineMode;
                if (this.CombineModeChanging != null)
                {
                    MidaVexCombineModeChangingEventArgs args = new MidaVexCombineModeChangingEventArgs(oldCombineMode, value);
                    // Handlers run before the field changes and can set Cancel, which keeps the
                    // old mode and suppresses the changed event.
                    this.CombineModeChanging(this, args);
                    if (args.Cancel)
                    {
                        return;
                    }
                }
                m_combineMode = value;
                // The changed event is raised only after the new mode is stored, so handlers read
                // the new value from the column.
                if (this.CombineModeChanged != null && oldCombineMode != value)
                {
                    this.CombineModeChanged(this, new MidaVexCombineModeChangedEventArgs(oldCombineMode, m_combineMode));
                }
            }
        }

        internal event MidaVexCombineModeChangingEventHandler CombineModeChanging;
        internal event MidaVexCombineModeChangedEventHandler CombineModeChanged;

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("GlobalName", m_globalName);
            writer.WriteElementString("DisplayName", m_displayName);
            writer.WriteElementString("Formula", m_formula);
            writer.WriteElementString("DisplayedFormula", m_displayedFormula);
            writer.WriteElementString("Filter", m_filter);
            // Both format infos are written as flattened Format, DataType and UnitType elements,
            // with the enums as integer text.
            writer.WriteElementString("FormatInfo.Format", m_formatInfo.Format);
            writer.WriteElementString("FormatInfo.DataType", ((int)m_formatInfo.DataType).ToString());
            writer.WriteElementString("FormatInfo.UnitType", ((int)m_formatInfo.UnitType).ToString());
            writer.WriteElementString("OriginalFormatInfo.Format", m_orignalFormatInfo.Format);
            writer.WriteElementString("OriginalFormatInfo.DataType", ((int)m_orignalFormatInfo.DataType).ToString());
            writer.WriteElementString("OriginalFormatInfo.UnitType", ((int)m_orignalFormatInfo.UnitType).ToString());
            // Flags are written as their combined integer value, so several flags share one
            // number.
            writer.WriteElementString("Flags", ((int)m_flags).ToString());
            writer.WriteElementString("SubTotalMode", ((int)m_subTotalMode).ToString());
            writer.WriteElementString("CombineMode", ((int)m_combineMode).ToString());
        }

        public void ReadXml(XmlReader reader)
        {
            // Moves off the column's start tag to its first child node; the loop below then runs
            // until it reaches this element's end tag.
            reader.Read();

            while (reader.NodeType != XmlNodeType.EndElement)
            {
                // Whitespace, comments and other non-element nodes are stepped over one at a time.
                if (reader.NodeType != XmlNodeType.Element)
                {
                    reader.Read();
                    continue;
                }

                string strName = reader.Name;
                switch (strName)
                {
                    case "GlobalName":
                        // ReadElementContentAsString consumes the whole element and leaves the
                        // reader on the next node, so a matched case needs no extra Read.
                        m_globalName = reader.ReadElementContentAsString();
                        break;

                    case "DisplayName":
                        m_displayName = reader.ReadElementContentAsString();
                        break;

                    case "Formula":
                        m_formula = reader.ReadElementContentAsString();
                        break;

                    case "DisplayedFormula":
                        m_displayedFormula = reader.ReadElementContentAsString();
                        break;

                    case "Filter":
                        m_filter = reader.ReadElementContentAsString();
                        break;

                    case "FormatInfo.Format":
                        m_formatInfo.Format = reader.ReadElementContentAsString();
                        break;

                    case "FormatInfo.DataType":
                        int dataType;
                        // Text that is not an integer has already been consumed here, so the loop
                        // continues and the field keeps its previous value; the other numeric
                        // cases work the same way.
                        if (!int.TryParse(reader.ReadElementContentAsString(), out dataType))
                        {
                            continue;
                        }
                        // The integer is cast without a range check, so a value with no matching
                        // enum member is stored as it is.
                        m_formatInfo.DataType = (DatabaseServices.DataType)dataType;
                        break;

                    case "FormatInfo.UnitType":
                        int unitType;
                        if (!int.TryParse(reader.ReadElementContentAsString(), out unitType))
                        {
                            continue;
                        }
                        m_formatInfo.UnitType = (DatabaseServices.UnitType)unitType;
                        break;

                    case "OriginalFormatInfo.Format":
                        m_orignalFormatInfo.Format = reader.ReadElementContentAsString();
                        break;

                    case "OriginalFormatInfo.DataType":
                        int orignalDataType;
                        if (!int.TryParse(reader.ReadElementContentAsString(), out orignalDataType))
                        {
                            continue;
                        }
                        m_orignalFormatInfo.DataType = (DatabaseServices.DataType)orignalDataType;
                        break;

                    case "OriginalFormatInfo.UnitType":
                        int orignalUnitType;
                        if (!int.TryParse(reader.ReadElementContentAsString(), out orignalUnitType))
                        {
                            continue;
                        }
                        m_orignalFormatInfo.UnitType = (DatabaseServices.UnitType)orignalUnitType;
                        break;

                    case "Flags":
                        int flag;
                        if (!int.TryParse(reader.ReadElementContentAsString(), out flag))
                        {
                            continue;
                        }
                        // The combined integer restores all flag bits at once, including Hidden,
                        // which IsVisible reads.
                        m_flags = (MidaVexColumnFlags)flag;
                        break;

                    case "SubTotalMode":
                        int subTotalMode;
                        if (!int.TryParse(reader.ReadElementContentAsString(), out subTotalMode))
                        {
                            continue;
                        }
                        m_subTotalMode = (MidaVexSubTotalMode)subTotalMode;
                        break;

                    case "CombineMode":
                        int combineMode;
                        if (!int.TryParse(reader.ReadElementContentAsString(), out combineMode))
                        {
                            continue;
                        }
                        // The field is set directly, so loading a combine mode raises neither
                        // combine mode event.
                        m_combineMode = (MidaVexCombineMode)combineMode;
                        break;
                    default:
                        // Unknown elements are skipped whole, children included, so extra elements
                        // do not stop reading.
                        reader.Skip();
                        break;
                }
            }

            // Consumes this column's end tag, so the caller's reader sits after the column
            // element.
            reader.ReadEndElement();
        }

        /// <summary>
        /// A value-type copy is changed by the field-wise assignments in ReadXml only if
        /// MidaVexFormatInfo is a struct; the code assigns through the field itself, so the stored
        /// value is updated.
        /// </summary>
        private MidaVexFormatInfo m_formatInfo;
        private MidaVexFormatInfo m_orignalFormatInfo;
        private MidaVexSubTotalMode m_subTotalMode;
        private MidaVexCombineMode m_combineMode;
        /// <summary>
        /// Text fields start as empty strings, so WriteXml writes empty elements for a column whose
        /// text was never set.
        /// </summary>
        private string m_globalName    = "";
        private string m_displayName   = "";
        private string m_displayedFormula = "";
        private string m_formula     = "";
        private string m_filter        = "";
        private MidaVexColumnFlags m_flags = MidaVexColumnFlags.None;

    }
}
