using EvnoTec.ZaldeLix.ApplicationServices;
using EvnoTec.ZaldeLix.EditorInput;
using EvnoTec.ZaldeLix.Runtime;
using Application = EvnoTec.ZaldeLix.ApplicationServices.Core.Application;

namespace DallaRel
{
    public class DimOrdinateCommand
    {
        /// <summary>
        /// 坐标标注：指定定义点，拖动引线到第二点后生成坐标标注块参照
        /// </summary>
        [CommandMethod("DIMORDINATEBLOCK")]
        public void DimOrdinate()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            // The options stay as set for the next labels of the drawing; its first label takes them from it.
            if (DimOrdinateBlock.DefaultOpt == null || DimOrdinateBlock.DefaultOpt.TextStyleId.Database != doc.Database)
            {
                DimOrdinateBlock.DefaultOpt = new DimOrdinateOption(doc.Database, ed.CurrentUserCoordinateSystem);
            }

            // The point is given in the current UCS, which is the options' coordinate system.
            PromptPointResult ppr = ed.GetPoint(Properties.DallaRelRes.IDS_SPECIFY_DEFINING_POINT_MSG);
            if (ppr.Status != PromptStatus.OK)
            {
                return;
            }

            DimOrdinateBlock jig = new DimOrdinateBlock(ppr.Value, ppr.Value);
            if (ed.Drag(jig).Status == PromptStatus.OK)
            {
                jig.Append();
            }
        }
    }
}
