/*
 * Holds export output options: the flags, the target file name and type, and the table styling
 * choices. They are saved to XML as one child element per option. WriteXml writes enums as
 * integers and booleans in their string form. ReadXml matches child elements by name in any order,
 * so a missing, unknown or unparsable element leaves the field at its current value, starting from
 * the defaults below (empty strings, xlsx and false).
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace EvnoTec.ZaldeLix.MidaVex
{
  public class MidaVexOutputSettings : IXmlSerializable
  {
    private MidaVexOutputFlags m_ouputFlags;
    private string m_fileName = "";
    private MidaVexExportFileUtils.FileType m_fileOutputType = MidaVexExportFileUtils.FileType.xlsx;
    private bool m_manuallySetupTable;
    private string m_tableStyleName = "";
    private string m_tableTitle = "";
    private string m_titleCellStyle = "";
    private string m_headerCellStyle = "";
    private string m_dataCellStyle = "";
    private bool m_useDataLinkForTable;

    public MidaVexOutputFlags OutputFlags
    {
      get => this.m_ouputFlags;
      set => this.m_ouputFlags = value;
    }

    public string FileName
    {
      get => this.m_fileName;
      set => this.m_fileName = value;
    }

    public MidaVexExportFileUtils.FileType FileOutputType
    {
      get => this.m_fileOutputType;
      set => this.m_fileOutputType = value;
    }

    public string TableStyleName
    {
      get => this.m_tableStyleName;
      set => this.m_tableStyleName = value;
    }

    public bool ManuallySetupTable
    {
      get => this.m_manuallySetupTable;
      set => this.m_manuallySetupTable = value;
    }

    public string TableTitle
    {
      get => this.m_tableTitle;
      set => this.m_tableTitle = value;
    }

    public string TitleCellStyle
    {
      get => this.m_titleCellStyle;
      set => this.m_titleCellStyle = value;
    }

    public string HeaderCellStyle
    {
      get => this.m_headerCellStyle;
      set => this.m_headerCellStyle = value;
    }

    public string DataCellStyle
    {
      get => this.m_dataCellStyle;
      set => this.m_dataCellStyle = value;
    }

    public bool UseDataLinkForTable
    {
      get => this.m_useDataLinkForTable;
      set => this.m_useDataLinkForTable = value;
    }

    public XmlSchema GetSchema() => (XmlSchema) null;

    public void WriteXml(XmlWriter writer)
    {
      writer.WriteElementString("OutputFlags", ((int) this.m_ouputFlags).ToString());
      writer.WriteElementString("FileName", this.m_fileName);
      writer.WriteElementString("FileOutputType", ((int) this.m_fileOutputType).ToString());
      writer.WriteElementString("TableStyleName", this.m_tableStyleName);
      // bool.ToString writes "True" or "False", which bool.TryParse in ReadXml accepts.
      writer.WriteElementString("ManuallySetupTable", this.m_manuallySetupTable.ToString());
      writer.WriteElementString("TableTitle", this.m_tableTitle);
      writer.WriteElementString("TitleCellStyle", this.m_titleCellStyle);
      writer.WriteElementString("HeaderCellStyle", this.m_headerCellStyle);
      writer.WriteElementString("DataCellStyle", this.m_dataCellStyle);
      writer.WriteElementString("UseDataLinkForTable", this.m_useDataLinkForTable.ToString());
    }

    public void ReadXml(XmlReader reader)
    {
      // Moves past the wrapper start tag, and the loop then runs until that wrapper's end tag.
      reader.Read();
      while (XmlNodeType.EndElement != reader.NodeType)
      {
        // Element nodes are dispatched by name, and any other node, such as whitespace, is stepped
        // over with a single Read.
        if (XmlNodeType.Element == reader.NodeType)
        {
          switch (reader.Name)
          {
            case "OutputFlags":
              int result1;
              // ReadElementContentAsString already moves the reader past the element, so each case
              // continues without an extra Read. A number that fails to parse leaves the field
              // unchanged.
              if (!int.TryParse(reader.ReadElementContentAsString(), out result1))
                continue;
              this.m_ouputFlags = (MidaVexOutputFlags) result1;
              continue;
            case "FileName":
              this.m_fileName = reader.ReadElementContentAsString();
              continue;
            case "FileOutputType":
              int result2;
              if (!int.TryParse(reader.ReadElementContentAsString(), out result2))
                continue;
              // The integer is cast without a range check, so any number read is stored as it is.
              this.m_fileOutputType = (MidaVexExportFileUtils.FileType) result2;
              continue;
            case "TableStyleName":
              this.m_tableStyleName = reader.ReadElementContentAsString();
              continue;
            case "ManuallySetupTable":
              bool result3;
              if (!bool.TryParse(reader.ReadElementContentAsString(), out result3))
                continue;
              this.m_manuallySetupTable = result3;
              continue;
            case "TableTitle":
              this.m_tableTitle = reader.ReadElementContentAsString();
              continue;
            case "TitleCellStyle":
              this.m_titleCellStyle = reader.ReadElementContentAsString();
              continue;
            case "HeaderCellStyle":
              this.m_headerCellStyle = reader.ReadElementContentAsString();
              continue;
            case "DataCellStyle":
              this.m_dataCellStyle = reader.ReadElementContentAsString();
              continue;
            case "UseDataLinkForTable":
              bool result4;
              if (!bool.TryParse(reader.ReadElementContentAsString(), out result4))
                continue;
              this.m_useDataLinkForTable = result4;
              continue;
            default:
              // Unknown elements are skipped whole, including their children, so extra elements do
              // not stop the other settings from loading.
              reader.Skip();
              continue;
          }
        }
        else
          reader.Read();
      }
      // Consumes the wrapper end tag so the caller's reader sits after these settings.
      reader.ReadEndElement();
    }
  }
}
