/*
 * Renders a table entity on an off-screen graphics device and returns a snapshot of it as a WPF
 * ImageSource. Init must run first. It takes the document's graphics manager, acquires a 2D
 * drawing kernel, and creates a device sized for DPI, a model and a view set to the "2dWireframe"
 * visual style. Each GenerateTablePreview call reuses these shared objects: it clears the view,
 * adds the table, fits the camera to the table bounds with a margin and captures the device.
 * ClearAll, also called by Dispose, releases the view, model and device and nulls them, after
 * which previews return null.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using EvnoTec.ZaldeLix.ApplicationServices;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.Geometry;
using EvnoTec.ZaldeLix.GraphicsInterface;
using EvnoTec.ZaldeLix.GraphicsSystem;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Windows.Data;
using Color = System.Drawing.Color;
using Exception = System.Exception;
using Size = System.Drawing.Size;

namespace EvnoTec.ZaldeLix.MidaVex.Utility
{
    public class TablePreviewHelper : IDisposable
    {
        /// <summary>
        /// 设置视图的视觉样式
        /// </summary>
        private static void SetViewVisualStyle(View view, string visualStyleName, Database db)
        {
            // If the lookup or the assignment throws, the exception goes to the shared handler and
            // the transaction is aborted.
            using (var trans = db.TransactionManager.StartTransaction())
            {
                try
                {
                    if (trans.GetObject(db.VisualStyleDictionaryId, OpenMode.ForRead) is DBDictionary vsDict)
                    {
                        // 通过视觉样式名称获取对应的ID
                        var visualStyleId = vsDict.GetAt(visualStyleName);
                        view.VisualStyleId = visualStyleId;
                    }

                    trans.Commit();
                }
                catch (Exception ex)
                {
                    RibbonUpdataEngine.NetExceptionProcess(ex);
                    trans.Abort();
                }
            }
        }

        /// <summary>
        /// These are created by Init and released by ClearAll; GenerateTablePreview needs all four
        /// to be non-null.
        /// </summary>
        private Manager _gsManager;
        private Device _gsDevice;
        private Model _gsModel;
        private View _gsView;
        /// <summary>
        /// The preview size is in pixels and is also the snapshot rectangle; Init scales both
        /// values by the X DPI factor when it exceeds 1.
        /// </summary>
        private int _width = 280;
        private int _height = 460;

        bool _disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // This guard makes any Dispose call after the first do nothing.
            if (_disposed) return;

            // 释放托管资源
            _disposed = true;
            ClearAll();
        }

        /// <summary>
        /// 初始化表格预览所需的图形系统对象
        /// </summary>
        /// <param name="doc">当前文档对象</param>
        /// <param name="db">当前数据库对象</param>
        /// <param name="dpiScale">显示器DPI缩放比例</param>
        public void Init(Document doc, Database db, DpiScale dpiScale)
        {
            try
            {
                // Each early return leaves some fields unset, so the guard in GenerateTablePreview
                // later yields null.
                if (doc == null || db == null)
                    return;

                _gsManager = doc.GraphicsManager;
                var kernelDescriptor = new KernelDescriptor();
                kernelDescriptor.addRequirement(UniqueString.Intern("2D Drawing"));
                var graphicsKernel = Manager.AcquireGraphicsKernel(kernelDescriptor);

                if (graphicsKernel == null || _gsManager == null)
                    return;

                _gsDevice = _gsManager.CreateZALDELIXOffScreenDevice(graphicsKernel);
                if (_gsDevice == null)
                    return;

                // 根据DPI缩放调整预览尺寸
                if (dpiScale.DpiScaleX > 1)
                {
                    // Both dimensions use DpiScaleX; at a scale of 1.5, 280x460 becomes 420x690.
                    _width = (int)Math.Round(_width * dpiScale.DpiScaleX);
                    _height = (int)Math.Round(_height * dpiScale.DpiScaleX);
                }

                _gsDevice.OnSize(new Size(_width, _height));
                _gsDevice.BackgroundColor = Color.Black;

                _gsModel = _gsManager.CreateZALDELIXModel(graphicsKernel);
                if (_gsModel == null)
                    return;

                _gsView = new View();
                SetViewVisualStyle(_gsView, "2dWireframe", db);
            }
            catch (Exception ex)
            {
                RibbonUpdataEngine.NetExceptionProcess(ex);
            }
        }

        public void ClearAll()
        {
            // The view is erased from the device before it is disposed below.
            if (_gsDevice != null)
                _gsDevice.Erase(_gsView);
            if (_gsView != null)
            {
                _gsView.EraseAll();
                _gsView.Dispose();
                _gsView = null;
            }

            // The model and device are disposed only when a manager was stored.
            if (_gsManager != null)
            {
                if (_gsModel != null)
                {
                    _gsModel.Dispose();
                    _gsModel = null;
                }
                if (_gsDevice != null)
                {
                    _gsDevice.Dispose();
                    _gsDevice = null;
                }

                _gsManager = null;
            }
        }

        /// <summary>
        /// 生成表格的图像预览
        /// </summary>
        /// <param name="table">要预览的表格对象</param>
        /// <returns>返回表格的图像源</returns>
        public ImageSource GenerateTablePreview(Table table)
        {
            if (_gsManager == null || _gsDevice == null || _gsModel == null || _gsView == null)
                return null;

            // Clears the previous table so each snapshot shows only the current one.
            _gsView.EraseAll();
            _gsView.Add(table, _gsModel);

            // 如果表格边界为空，重新计算表格尺寸
            if (!table.Bounds.HasValue)
                table.RecomputeTableBlock(true);

            // If the bounds are still missing after the recompute, the view keeps whatever camera
            // it had before.
            if (table.Bounds is { } bounds)
            {
                const double margin = 0.05; // 5% 的空白区域

                var minPoint = bounds.MinPoint;
                var maxPoint = bounds.MaxPoint;

                // 计算表格中心点
                var center = new Point3d((minPoint.X + maxPoint.X) / 2, (minPoint.Y + maxPoint.Y) / 2, 0);

                // 计算原始宽高
                var width = maxPoint.X - minPoint.X;
                var height = maxPoint.Y - minPoint.Y;

                // 初始化视口尺寸
                var viewportHeight = height;
                // This square fallback is used only when the preview size is not positive.
                var viewportWidth = height;

                // 检查视口宽高比
                if (_width > 0 && _height > 0)
                {
                    // 根据宽高比计算viewportHeight 和 viewportWidth
                    viewportHeight = height * (1 + margin);
                    // Example: a table 100 wide and 50 high at 280x460 gives a height of 52.5 and
                    // a width of about 31.96; since 100 is larger, the width becomes 105 and the
                    // height 105*460/280 = 172.5.
                    viewportWidth = viewportHeight * ((double)_width / _height);

                    // 如果宽度仍然不足，调整 viewportHeight 以确保宽度足够
                    if (width > viewportWidth)
                    {
                        viewportWidth = width * (1 + margin);
                        viewportHeight = viewportWidth * ((double)_height / _width);
                    }
                }

                // 设置视图参数，应用缩放系数
                _gsView.SetView(
                    new Point3d(center.X, center.Y, center.Z + 100), // 视点位置
                    center,                                          // 视图中心点
                    Vector3d.YAxis,                                  // 视图上方向
                    viewportWidth,                                   // 视图宽度（调整后宽度）
                    viewportHeight                                   // 视图高度（调整后高度）
                );

            }

            // Update renders the added view before GetSnapshot copies the full pixel area into a
            // bitmap for conversion.
            _gsDevice.Add(_gsView);
            _gsDevice.Update();
            return IconResources.BitmapToImageSource(_gsDevice.GetSnapshot(new Rectangle(0, 0, _width, _height)));
        }
    }
}
