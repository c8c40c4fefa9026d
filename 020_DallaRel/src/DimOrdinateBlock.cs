/*
 * Builds an ordinate annotation as an interactive jig and then stores it as a block. The
 * annotation has a leader from a defining point to a second point, a straight line, and two texts
 * showing the defining point's X and Y in the dimension coordinate system, scaled and rounded. The
 * constructor works out each point in both WCS and DimCS and calls SetEntities, which formats the
 * strings, applies styles, measures text widths and lays the entities out through
 * ChangeEntitiesProperties. Sampler moves the second point with the cursor and reruns that layout,
 * and WorldDraw draws the four shared entity fields. Append then moves those same entities into a
 * new block definition, inserts a reference at the second point and attaches XData, so it must run
 * after the jig is finished.
 */
using System;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.EditorInput;
using EvnoTec.ZaldeLix.Geometry;
using EvnoTec.ZaldeLix.GraphicsInterface;
using EvnoTec.ZaldeLix.ApplicationServices.Core;
using EvnoTec.ZaldeLix.Runtime;

namespace DallaRel
{
    /// <summary>
    /// 坐标标注，块参照块定义
    /// </summary>
    class DimOrdinateBlock : DrawJig
    {
        /// <summary>
        /// Taken from the static DefaultOpt in the constructor, so DefaultOpt must be set before
        /// any instance is built; every later layout step reads this.
        /// </summary>
        private DimOrdinateOption curOpt;
        //坐标标注块参照及相关实体
        private Leader leader;
        private Line line;
        private DBText textX;
        private DBText textY;
        /// <summary>
        /// Width of the wider of the two texts. The line is 1.2 times this long, and both texts are
        /// shifted 0.1 times this from the line's anchor end.
        /// </summary>
        private double textMaxLength;//用于横纵坐标显示对齐

        //坐标标注块定义定位点
        private Point3d definingPointDimCS;
        private Point3d definingPointWCS;
        //定义点的X、Y坐标字符串
        private string definingPointOrdXStr;
        private string definingPointOrdYStr;

        /// <summary>
        /// The leader's end and the line's start; the constructor and Sampler keep the DimCS and
        /// WCS copies in step.
        /// </summary>
        private Point3d secondPointDimCS;
        private Point3d secondPointWCS;
        /// <summary>
        /// WCS end of the line, recomputed by ChangeEntitiesProperties on each layout.
        /// </summary>
        private Point3d lineEndPoint;


        //添加后的块参照Id
        private ObjectId blkRefId;

        public static DimOrdinateOption DefaultOpt { get; set; }

        public static BatchDimOption BatchDefaultOpt { get; set; }
        /// <summary>
        /// With regen true the inputs are WCS points and the DimCS copies come from the inverse
        /// transform; otherwise the inputs are DimCS points and the WCS copies come from DimCS.
        /// </summary>
        public DimOrdinateBlock(Point3d _definingPoint, Point3d _secondPoint, bool regen = false)
        {

            curOpt = DefaultOpt;
            //定义点引线、引出线位于这个平面
            Plane plane = new Plane(curOpt.DimCS.CoordinateSystem3d.Origin, curOpt.DimCS.CoordinateSystem3d.Zaxis);

            if (regen)
            {
                definingPointDimCS = _definingPoint.TransformBy(curOpt.DimCS.Inverse());
                definingPointWCS = _definingPoint;
                secondPointDimCS = _secondPoint.TransformBy(curOpt.DimCS.Inverse());
                secondPointWCS = _secondPoint;
            }
            else
            {

                definingPointDimCS = _definingPoint;
                definingPointWCS = definingPointDimCS.TransformBy(curOpt.DimCS);

                secondPointDimCS = _secondPoint;
                secondPointWCS = _secondPoint.TransformBy(curOpt.DimCS);


            }

            // Both vertices must be added here, because SetEntities and ChangeEntitiesProperties
            // only call SetVertexAt for indices 0 and 1 and never append vertices.
            leader = new Leader();
            leader.AppendVertex(definingPointWCS);
            leader.AppendVertex(secondPointWCS);
            leader.SetPlane(plane);

            line = new Line();
            textX = new DBText();
            textY = new DBText();


            // This runs last, because it sets properties on the four entities created just above.
            SetEntities();
        }


        protected override bool WorldDraw(WorldDraw draw)
        {
            draw.Geometry.Draw(leader);
            draw.Geometry.Draw(line);
            draw.Geometry.Draw(textX);
            draw.Geometry.Draw(textY);
            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            // ed is fetched but not used in the lines that follow.
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            JigPromptPointOptions opt =
                new JigPromptPointOptions(Properties.DallaRelRes.IDS_SPECIFY_LEADER_SECOND_POINT_MSG);
            opt.Cursor = CursorType.NotSpecified;
            opt.UserInputControls = (UserInputControls)(
                UserInputControls.Accept3dCoordinates |
                UserInputControls.AcceptMouseUpAsPoint |
                UserInputControls.NoNegativeResponseAccepted);
            PromptPointResult ppr = prompts.AcquirePoint(opt);
            Point3d final = ppr.Value;

            
               

            // Only Cancel ends the jig here; any other status falls through and compares ppr.Value
            // with the stored point.
            if (ppr.Status == PromptStatus.Cancel)
            {
             
                return SamplerStatus.Cancel;
            }
            else if (secondPointWCS != final)
            {
                
                secondPointWCS = final;
                // The DimCS copy is refreshed as well, because ArrowDirection layout compares X
                // values in DimCS.
                secondPointDimCS = secondPointWCS.TransformBy(curOpt.DimCS.Inverse());
                ChangeEntitiesProperties();
                return SamplerStatus.OK;
            }
            else
            {
                return SamplerStatus.NoChange;
            }
        }


        #region 是否存在指定图层，不存在则创建图层

        /// <summary>
        /// 指定的图层是否存在
        /// </summary>
        /// <param name="layerName"></param>
        /// <param name="db"></param>
        /// <param name="layerId"></param>
        /// <returns></returns>
        private bool IsLayerExists(string layerName, Database db, ref ObjectId layerId)
        {
            // layerId is written only when the layer is found; in every other case the caller's
            // value stays as it was.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                LayerTable layers = trans.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                if (layers == null)
                {
                    // This return skips Commit, so the read-only transaction is simply disposed.
                    return false;
                }
                else
                {
                    if (layers.Has(layerName))
                    {
                        layerId = layers[layerName];
                        trans.Commit();
                        return true;
                    }
                    else
                    {
                        trans.Commit();
                        return false;
                    }
                }
            }
        }
        /// <summary>
        /// 将标注图层(DIMLAYER)应用到实体上，如果无此图层有是否创建图层，创建时图层特性从当前层获取
        /// </summary>
        /// <param name="bCreateIfNotExist"></param>
        /// <param name="blkRef"></param>
        private void applyDimLayer( bool bCreateIfNotExist, BlockReference  blkRef = null)
        {
            // The DIMLAYER system variable picks the layer. If the layer is missing and creation
            // is allowed, a copy of the current layer record is added under that name. Every path
            // without a layer ends on the current layer.
            Database db = HostApplicationServices.WorkingDatabase;
            if (db == null)
            {
                return;
            }
            string layerName = Application.GetSystemVariable("DIMLAYER") as string;
            
            ObjectId layerId = ObjectId.Null;
            // An empty name or "." both mean the current layer.
            if (string.IsNullOrEmpty(layerName) || layerName == ".")
            {
                layerId = db.Clayer;
            }
            else
            {
                if (!IsLayerExists(layerName, db, ref layerId) && bCreateIfNotExist)
                {
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        LayerTableRecord currentLayer = trans.GetObject(db.Clayer, OpenMode.ForRead) as LayerTableRecord;
                        LayerTable layers = trans.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                        if (currentLayer != null && layers != null)
                        {
                            // The cloned record carries the current layer's properties, and only
                            // its name is changed.
                            LayerTableRecord newLayer = currentLayer.Clone() as LayerTableRecord;
                            if (newLayer != null)
                            {
                                newLayer.Name = layerName;
                                layers.UpgradeOpen();
                                layerId = layers.Add(newLayer);
                                trans.AddNewlyCreatedDBObject(newLayer, true);
                                trans.Commit();
                            }
                        }
                    }
                }
                // This covers two cases: a missing layer when creation was not requested, and a
                // creation that did not produce an id.
                if (layerId.IsNull)
                {
                    layerId = db.Clayer;
                }
            }

            if (layerId.IsNull) return;

            // Without blkRef the layer goes to the four jig entities; with blkRef it goes only to
            // the reference.
            if (blkRef == null)
            {
                leader.LayerId = layerId;
                textX.LayerId = layerId;
                textY.LayerId = layerId;
                line.LayerId = layerId;
            }
            else
            { 
                blkRef.LayerId = layerId;
            }
        }

        #endregion



        private void SetEntities()
        {

            // The value is cast to decimal before rounding, so AwayFromZero works on the decimal
            // value. For example, X=12.345, Scale 1 and Decimal 2 gives 12.35, which "f2" formats
            // as "12.35".
            definingPointOrdXStr = Math.Round((decimal)(definingPointDimCS.X * curOpt.Scale), (Int32)curOpt.Decimal, MidpointRounding.AwayFromZero).ToString("f" + curOpt.Decimal);
            definingPointOrdYStr = Math.Round((decimal)(definingPointDimCS.Y * curOpt.Scale), (Int32)curOpt.Decimal, MidpointRounding.AwayFromZero).ToString("f" + curOpt.Decimal);

            Database db = HostApplicationServices.WorkingDatabase;


            //坐标标注块参照及相关实体
            //需要用当前标注样式的确定一下实体的标注变量程序中才正确，例如：标注箭头大小，标注箭头样式
            leader.SetDatabaseDefaults(db);
            leader.SetDimstyleData(db.DimstyleData);
            // Vertex 0 is pinned to the defining point; only vertex 1 follows the cursor.
            leader.SetVertexAt(0, definingPointWCS);
            // These overrides must follow SetDimstyleData, or the style data would replace them.
            leader.Dimasz = curOpt.ArrowSize;
            leader.Dimldrblk = curOpt.ArrowStyleId;

            textX.TextString = curOpt.SymbolX + "=" + definingPointOrdXStr;
            textX.Height = curOpt.TextSize;
            textX.WidthFactor = curOpt.TextStyleWidthFactor;
            textX.TextStyleId = curOpt.TextStyleId;
            textY.TextString = curOpt.SymbolY + "=" + definingPointOrdYStr;
            textY.Height = curOpt.TextSize;
            textY.WidthFactor = curOpt.TextStyleWidthFactor;
            textY.TextStyleId = curOpt.TextStyleId;

            // Extents are read once the text string, height, width factor and style are set, and
            // before normal, rotation or position change.
            Extents3d xExtent = textX.GeometricExtents;
            Extents3d yExtent = textY.GeometricExtents;

            //计算获取到最长的文本的长度
            Extents3d textExtent = (xExtent.MaxPoint.X - xExtent.MinPoint.X >
                yExtent.MaxPoint.X - yExtent.MinPoint.X)
                ? xExtent : yExtent;

            // Example: texts 20 and 25 units wide give textMaxLength 25, so the line is 30 long
            // and the texts sit 2.5 from its anchor end.
            textMaxLength = textExtent.MaxPoint.X - textExtent.MinPoint.X;


            if (curOpt.TextDirection == DimOrdinateOption.ETextDirection.AlignedWithWCSXAxis)//箭头方向和WCS X坐标轴方向一致
            {
                line.Normal = Vector3d.ZAxis;
                textX.Normal = Vector3d.ZAxis;
                textY.Normal = Vector3d.ZAxis;
            }
            else //和标注CS的X坐标轴方向一致
            {
                line.Normal = curOpt.DimCS.CoordinateSystem3d.Zaxis;
                textX.Normal = curOpt.DimCS.CoordinateSystem3d.Zaxis;
                textY.Normal = curOpt.DimCS.CoordinateSystem3d.Zaxis;
            }
            // false means no layer is created during the preview; Append later calls this with
            // true.
            applyDimLayer(false); 
            ChangeEntitiesProperties();
        }


        /// <summary>
        /// 设置坐标标注块参照实体的属性
        /// </summary>
        private void ChangeEntitiesProperties()
        {
            // Everything below depends on secondPoint and textMaxLength, so it can rerun on each
            // Sampler move without touching the strings.
            leader.SetVertexAt(1, secondPointWCS);

            line.StartPoint = secondPointWCS;



            if (curOpt.TextDirection == DimOrdinateOption.ETextDirection.AlignedWithWCSXAxis)//箭头方向和WCS X坐标轴方向一致
            {
                // Example: with defining X=100 and second X=120, the line runs from 120 to
                // 120+1.2*L. An equal or smaller X sends it toward negative X.
                if (secondPointWCS.X > definingPointWCS.X)//坐标弯折方向为X轴正方向
                {
                    lineEndPoint = new Point3d(line.StartPoint.X + textMaxLength * 1.2, line.StartPoint.Y, line.StartPoint.Z);
                }
                else
                {
                    lineEndPoint = new Point3d(line.StartPoint.X - textMaxLength * 1.2, line.StartPoint.Y, line.StartPoint.Z);
                }
            }
            else if (curOpt.TextDirection == DimOrdinateOption.ETextDirection.ArrowDirection) //和标注CS的X坐标轴方向一致
            {
                // The start point is taken into DimCS, offset along that system's X axis and
                // transformed back, so the line follows the DimCS X axis.
                Point3d temp = line.StartPoint.TransformBy(curOpt.DimCS.Inverse());
                Point3d temp2;
                if (secondPointDimCS.X > definingPointDimCS.X)//坐标弯折方向为X轴正方向
                {
                    temp2 = new Point3d(temp.X + textMaxLength * 1.2, temp.Y, temp.Z);

                }
                else
                {
                    temp2 = new Point3d(temp.X - textMaxLength * 1.2, temp.Y, temp.Z);
                }
                lineEndPoint = temp2.TransformBy(curOpt.DimCS);
            }

            line.EndPoint = lineEndPoint;

            // The texts anchor at whichever line end has the smaller X: the start when the line
            // runs in +X, the end when it runs in −X.
            if (curOpt.TextDirection == DimOrdinateOption.ETextDirection.AlignedWithWCSXAxis)//箭头方向和WCS X坐标轴方向一致
            {
                if (secondPointWCS.X > definingPointWCS.X)
                {
                    textX.Position = line.StartPoint;
                    textY.Position = line.StartPoint;
                }
                else
                {
                    textX.Position = line.EndPoint;
                    textY.Position = line.EndPoint;
                }
            }
            else if (curOpt.TextDirection == DimOrdinateOption.ETextDirection.ArrowDirection)
            {
                if (secondPointDimCS.X > definingPointDimCS.X)
                {
                    textX.Position = line.StartPoint;
                    textY.Position = line.StartPoint;
                }
                else
                {
                    textX.Position = line.EndPoint;
                    textY.Position = line.EndPoint;
                }
                // Rotating the texts by the angle between the DimCS X axis and the WCS X axis
                // lines them up with the line.
                textX.Rotation = curOpt.DimCSXAxisRadianToWCSXAxis;
                textY.Rotation = curOpt.DimCSXAxisRadianToWCSXAxis;

                if (secondPointDimCS.X < definingPointDimCS.X)
                {
                    textX.Position = line.EndPoint;
                    textY.Position = line.EndPoint;
                }
            }


            // The X text baseline is raised 0.2 times its height and the Y text is lowered 1.2
            // times its height, which puts them above and below the line. With height 2.5 these
            // are +0.5 and −3.
            if (curOpt.TextDirection == DimOrdinateOption.ETextDirection.AlignedWithWCSXAxis)// 箭头方向和WCS X坐标轴方向一致
            {
                //横纵坐标文本在坐标引线上方和下方
                textX.TransformBy(Matrix3d.Displacement(new Vector3d(textMaxLength * 0.1, textX.Height * 0.2, 0)));
                textY.TransformBy(Matrix3d.Displacement(new Vector3d(textMaxLength * 0.1, -textY.Height * 1.2, 0)));

            }
            else// 和标注CS的X坐标轴方向一致
            {
                // The texts are taken into DimCS, displaced along its axes and brought back, so
                // the same offsets follow the rotated axes.
                textX.TransformBy(curOpt.DimCS.Inverse());
                textY.TransformBy(curOpt.DimCS.Inverse());

                textX.TransformBy(Matrix3d.Displacement(new Vector3d(textMaxLength * 0.1, textX.Height * 0.2, 0)));
                textY.TransformBy(Matrix3d.Displacement(new Vector3d(textMaxLength * 0.1, -textY.Height * 1.2, 0)));

                textX.TransformBy(curOpt.DimCS);
                textY.TransformBy(curOpt.DimCS);
            }

            // Only the positions are swapped; each text keeps its own string, so the X value ends
            // up below the line.
            if (curOpt.Exchange)//交换X标注和Y标注
            {
                var tempPt = textX.Position;
                textX.Position = textY.Position;
                textY.Position = tempPt;
            }
        }

        //名称	类型	Xdata 数目	内容 （包括指类型）
        //坐标标注XData	String	1	1001 应用名
        //标记字符串	String	2	1000 ZB_时间
        //X标注字符串	String	3	1000  
        //Y标注字符串	String	4	1000 
        //定义点（WCS）	String	5	1000
        //引线终点（WCS）	String	6	1000  引线终点，在坐标文本的对侧，随尺寸界线方向可以不同

        public void Append()
        {
            // The whole insertion runs in one transaction: pick the space, rebase the entities,
            // build the block definition, insert the reference and write the XData. A throw before
            // Commit leaves the database unchanged.
            Database acCurDb = HostApplicationServices.WorkingDatabase;
            EvnoTec.ZaldeLix.ApplicationServices.Document doc = Application.DocumentManager.GetDocument(acCurDb);
            Editor ed = doc.Editor;

            using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
            {
                BlockTable blkTbl = trans.GetObject(acCurDb.BlockTableId, OpenMode.ForWrite) as BlockTable;


                object o = Application.GetSystemVariable("CVPORT");
                ObjectId btrId;
                // Model space is used when TileMode is on or CVPORT is not 1; otherwise the
                // entities go to paper space.
                if ((acCurDb.TileMode == true) || (System.Convert.ToInt32(o) != 1))
                {
                    btrId = blkTbl[BlockTableRecord.ModelSpace];
                }
                else
                {
                    btrId = blkTbl[BlockTableRecord.PaperSpace];
                }

                BlockTableRecord btr = trans.GetObject(btrId, OpenMode.ForWrite) as BlockTableRecord;


                // Moving by origin minus the second point makes the second point the block's base.
                // Inserting the reference at secondPointWCS then puts everything back where it was
                // drawn.
                leader.TransformBy(Matrix3d.Displacement(Point3d.Origin - secondPointWCS));
                line.TransformBy(Matrix3d.Displacement(Point3d.Origin - secondPointWCS));
                textX.TransformBy(Matrix3d.Displacement(Point3d.Origin - secondPointWCS));
                textY.TransformBy(Matrix3d.Displacement(Point3d.Origin - secondPointWCS));

                BlockTableRecord newBlkDefTableRecord = new BlockTableRecord();
                // This also creates the DIMLAYER layer if it is missing, before the entities go
                // into the definition.
                applyDimLayer(true);


                //追加坐标标注相关实体
                newBlkDefTableRecord.AppendEntity(leader);
                newBlkDefTableRecord.AppendEntity(line);
                newBlkDefTableRecord.AppendEntity(textX);
                newBlkDefTableRecord.AppendEntity(textY);


                // The *U prefix marks this definition as an anonymous block.
                newBlkDefTableRecord.Name = "*U";
                ObjectId blkDefId = blkTbl.Add(newBlkDefTableRecord);
                trans.AddNewlyCreatedDBObject(newBlkDefTableRecord, true);


                BlockReference blkRef = new BlockReference(secondPointWCS, blkDefId);

                applyDimLayer(true, blkRef);

                blkRefId = btr.AppendEntity(blkRef);

                trans.AddNewlyCreatedDBObject(blkRef, true);


                RegAppTable acRegAppTbl;
                acRegAppTbl = trans.GetObject(acCurDb.RegAppTableId, OpenMode.ForWrite) as RegAppTable;

                // The application name must be registered before XData that names it can be
                // attached.
                if (!acRegAppTbl.Has(PlugInApplication.AppName))
                {
                    RegAppTableRecord acRegAppTblRec;
                    acRegAppTblRec = new RegAppTableRecord();
                    acRegAppTblRec.Name = PlugInApplication.AppName;
                    acRegAppTbl.Add(acRegAppTblRec);
                    trans.AddNewlyCreatedDBObject(acRegAppTblRec, true);
                }


                // The layout matches the table above. The two points are stored through
                // Point3d.ToString, so any code reading them back has to parse that text form.
                ResultBuffer rb = new ResultBuffer();
                rb.Add(new TypedValue(
                    (int)DxfCode.ExtendedDataRegAppName,
                    PlugInApplication.AppName));
                //用来保证XDATA中的坐标标注属性能够成功添加
                rb.Add(new TypedValue(
                    (Int32)DxfCode.ExtendedDataAsciiString,
                    "ZB_" + DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd_HH:mm:ss.fff")));
                rb.Add(new TypedValue(
                    (Int32)DxfCode.ExtendedDataAsciiString,
                    definingPointOrdXStr));
                rb.Add(new TypedValue(
                    (Int32)DxfCode.ExtendedDataAsciiString,
                    definingPointOrdYStr));
                rb.Add(new TypedValue(
                    (Int32)DxfCode.ExtendedDataAsciiString,
                    definingPointWCS.ToString()));
                rb.Add(new TypedValue(
                    (Int32)DxfCode.ExtendedDataAsciiString,
                    secondPointWCS.ToString()));

                // XData is set only after the reference is in the database and the application
                // name is registered.
                blkRef.XData = rb;

                trans.Commit();
            }
        }

    }
}
