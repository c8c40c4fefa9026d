using System;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.Geometry;

namespace DallaRel
{
    /// <summary>
    /// 坐标标注选项
    /// </summary>
    class DimOrdinateOption
    {
        /// <summary>
        /// 文字方向
        /// </summary>
        public enum ETextDirection
        {
            AlignedWithWCSXAxis,    //和WCS X坐标轴方向一致
            ArrowDirection          //和标注坐标系X坐标轴方向一致
        }

        /// <summary>
        /// Takes the coordinate system, and the current dimension and text style values of the drawing.
        /// </summary>
        public DimOrdinateOption(Database db, Matrix3d dimCS)
        {
            DimCS = dimCS;
            Decimal = db.Luprec;
            ArrowSize = db.DimstyleData.Dimasz;
            ArrowStyleId = db.DimstyleData.Dimldrblk;
            TextSize = db.DimstyleData.Dimtxt;
            TextStyleId = db.Textstyle;
            TextStyleWidthFactor = ((TextStyleTableRecord)TextStyleId.GetObject(OpenMode.ForRead)).XScale;
        }

        public Matrix3d DimCS { get; set; }                 //标注坐标系
        public double Scale { get; set; } = 1;              //比例
        public int Decimal { get; set; }                    //小数位数
        public double ArrowSize { get; set; }               //箭头大小
        public ObjectId ArrowStyleId { get; set; }          //箭头块
        public string SymbolX { get; set; } = "X";          //X坐标符号
        public string SymbolY { get; set; } = "Y";          //Y坐标符号
        public double TextSize { get; set; }                //文字高度
        public ObjectId TextStyleId { get; set; }           //文字样式
        public double TextStyleWidthFactor { get; set; }    //宽度因子
        public ETextDirection TextDirection { get; set; }   //文字方向
        public bool Exchange { get; set; }                  //交换X标注和Y标注

        /// <summary>
        /// 标注坐标系X轴与WCS X轴的夹角（弧度）
        /// </summary>
        public double DimCSXAxisRadianToWCSXAxis
        {
            get
            {
                Vector3d xAxis = DimCS.CoordinateSystem3d.Xaxis;
                return Math.Atan2(xAxis.Y, xAxis.X);
            }
        }
    }
}
