/*
 * Enumerates predefined value kinds numbered from 0 in declaration order up to kZPDVTUnknown at
 * 18, with kZPDVTVolume pinned at 100.
 */
namespace EvnoTec.ZaldeLix.MidaVex
{
    public enum MidaVexPredefinedVType
    {
        kZPDVTNULL,
        kZPDVTDefault,
        kZPDVTDistance,
        kZPDVTAngle,
        kZPDVTAnglePLUS360,
        kZPDVTArea,
        kZPDVTColor,
        kZPDVTCustomColor,
        kZPDVTLineweight,
        kZPDVTLinetype,
        kZPDVTLayer,
        kZPDVTDimstyle,
        kZPDVTTextstyle,
        kZPDVTTablestyle,
        kZPDVTMLeaderstyle,
        kZPDVTMLinestyle,
        kZPDVTPlotstyle,
        kZPDVTNOUNITS,
        kZPDVTUnknown,
        kZPDVTVolume = 100, // 0x00000064
    }
}
