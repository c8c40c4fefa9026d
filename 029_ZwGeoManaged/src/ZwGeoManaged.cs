using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace ZwGeoManaged
{
    /// <summary>
    /// ArxUtil函数调用辅助类
    /// </summary>
    public class ZwGeoCmdsUtilManaged
    {
        /// <summary>
        /// 判断当前是否位于模型空间。
        /// </summary>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsInModelSpace()
        {
            // The bool is marshalled as a single byte (U1) to match a one-byte native boolean
            // instead of the default four-byte Win32 BOOL.
            return Module1.no();
        }

        /// <summary>
        /// 判断当前是否是顶视图。
        /// </summary>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsTopDownView()
        {
            // The return is marshalled as one byte, for the same reason as IsInModelSpace.
            return Module1.nn();
        }
    }

    public class ZwGeoConfigFileManaged
    {

    }


    /// <summary>
    /// 地图边框分界点类
    /// </summary>
    public class ZwMapRectangleManaged
    {
        /// <summary>
        /// 最小X值。
        /// </summary>
        public double MinX { get; set; }
        /// <summary>
        /// 最小Y值。
        /// </summary>
        public double MinY { get; set; }
        /// <summary>
        /// 最大X值。
        /// </summary>
        public double MaxX { get; set; }
        /// <summary>
        /// 最大Y值。
        /// </summary>
        public double MaxY { get; set; }

        /// <summary>
        /// 重载的构造函数
        /// </summary>
        /// <param name="minX">最小X值</param>
        /// <param name="minY">最小Y值</param>
        /// <param name="maxX">最大X值</param>
        /// <param name="maxY">最大Y值</param>
        public ZwMapRectangleManaged(double minX, double minY, double maxX, double maxY)
        {
            // Values are stored exactly as given, with no swapping or ordering check. A caller
            // that passes max before min gets an inverted rectangle that IsValid still accepts.
            MinX = minX;
            MinY = minY;
            MaxX = maxX;
            MaxY = maxY;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ZwMapRectangleManaged()
        {
            // NaN marks a side as not yet set, so IsValid reports false until all four sides have
            // been given real values. Zero cannot serve this purpose because 0 is a legal map
            // coordinate.
            MinX = double.NaN;
            MinY = double.NaN;
            MaxX = double.NaN;
            MaxY = double.NaN;
        }

        /// <summary>
        /// 检查是否是一个合法的地图边框分界点类。
        /// 此方法仅适用于构造函数使用默认值初始化的场景。
        /// 如果上面的属性被修改，此方法失效。
        /// </summary>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsValid()
        {
            // double.IsNaN is required because NaN compares unequal even to itself, so an equality
            // test against double.NaN would always fail. Only NaN makes the rectangle invalid:
            // infinities pass, and MinX > MaxX or MinY > MaxY are not checked here.
            return (!double.IsNaN(MinX) && !double.IsNaN(MinY) && !double.IsNaN(MaxX) && !double.IsNaN(MaxY));
        }
    }


    /// <summary>
    /// 地图坐标系及其范围类
    /// </summary>
    public class ZwMapBoundingBoxManaged
    {
        /// <summary>
        /// 使用的坐标系字符串。
        /// </summary>
        public string Crs { get; set; }
        /// <summary>
        /// 地图边框分界点类。
        /// </summary>
        public ZwMapRectangleManaged Rect { get; set; }

        /// <summary>
        /// 重载的构造函数
        /// </summary>
        /// <param name="crs">使用的坐标系字符串</param>
        /// <param name="rect">地图边框分界点类</param>
        public ZwMapBoundingBoxManaged(string crs, ZwMapRectangleManaged rect)
        {
            // crs is stored as given, and null is not replaced with an empty string here, unlike
            // in the default constructor.
            Crs = crs;
            // Rect is a class, so this stores a reference and does not copy the rectangle. Later
            // changes made through the caller's object show up in this bounding box, and the
            // reverse is also true.
            Rect = rect;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ZwMapBoundingBoxManaged()
        {
            // An empty CRS string means no coordinate system has been assigned yet. It is not
            // null, so string calls on Crs do not throw.
            Crs = "";
            // The default constructor gives Rect a NaN-filled rectangle instead of null. Rect is
            // therefore never null here, but Rect.IsValid() stays false until its sides are set.
            Rect = new ZwMapRectangleManaged();
        }
    }


    /// <summary>
    /// WMS图层来源信息类
    /// </summary>
    public class WMSLayerAttributionManaged
    {
        /// <summary>
        /// 来源信息描述。
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 来源信息网址。
        /// </summary>
        public string XlinkHref { get; set; }
    }


    /// <summary>
    /// WMS图层授权网址信息类
    /// </summary>
    public class WMSLayerAuthorityUrlManaged
    {
        /// <summary>
        /// 授权网址类型名称。
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 授权网址。
        /// </summary>
        public string XlinkHref { get; set; }
    }


    /// <summary>
    /// WMS图层元数据网址信息类
    /// </summary>
    public class WMSLayerMetadataUrlManaged
    {
        /// <summary>
        /// 元数据返回类型。
        /// </summary>
        public string Format { get; set; }
        /// <summary>
        /// 元数据网址类型。
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 元数据网址。
        /// </summary>
        public string XlinkHref { get; set; }
    }


    /// <summary>
    /// WMS图层要素清单网址信息类
    /// </summary>
    public class WMSLayerFeatureListUrlManaged
    {
        /// <summary>
        /// 要素清单返回类型。
        /// </summary>
        public string Format { get; set; }
        /// <summary>
        /// 要素清单网址。
        /// </summary>
        public string XlinkHref { get; set; }
    }


    /// <summary>
    /// WMS图层样式风格图例网址信息类
    /// </summary>
    public class WMSLayerStyleLegendUrlManaged
    {
        /// <summary>
        /// 返回类型。
        /// </summary>
        public string Format { get; set; }
        /// <summary>
        /// 网址。
        /// </summary>
        public string XlinkHref { get; set; }
        /// <summary>
        /// 图宽。
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// 图高。
        /// </summary>
        public int Height { get; set; }
    }


    /// <summary>
    /// WMS图层样式类信息
    /// </summary>
    public class WMSLayerStyleManaged
    {
        /// <summary>
        /// 样式名。
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 样式说明。
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 关键字（一项样式可以由多个关键字）。
        /// </summary>
        public string Abstract { get; set; }
        /// <summary>
        /// 图例列表。
        /// </summary>
        public List<WMSLayerStyleLegendUrlManaged> LegendUrls { get; set; }
        /// <summary>
        /// 样式定义文件。
        /// </summary>
        public WMSLayerFeatureListUrlManaged StyleSheetUrl { get; set; }
        /// <summary>
        /// 样式引用文件。
        /// </summary>
        public WMSLayerFeatureListUrlManaged StyleUrl { get; set; }
    }


    /// <summary>
    /// WMTS图例网址信息类
    /// </summary>
    public class WMTSLegendURLManaged
    {
        /// <summary>
        /// 格式。
        /// </summary>
        public string Format { get; set; }
        /// <summary>
        /// 网址。
        /// </summary>
        public string Href { get; set; }
        /// <summary>
        /// 最小比例尺。
        /// </summary>
        public double MinScale { get; set; }
        /// <summary>
        /// 最大比例尺。
        /// </summary>
        public double MaxScale { get; set; }
        /// <summary>
        /// 图宽。
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// 图高。
        /// </summary>
        public int Height { get; set; }
    }


    /// <summary>
    /// TileMatrix行列周期限制信息类
    /// </summary>
    public class TileMatrixLimitsManaged
    {
        /// <summary>
        /// 矩阵信息的唯一标识。
        /// </summary>
        public string TileMatrix { get; set; }
        /// <summary>
        /// 矩阵最小行号。
        /// </summary>
        public int MinTileRow { get; set; }
        /// <summary>
        /// 矩阵最大行号。
        /// </summary>
        public int MaxTileRow { get; set; }
        /// <summary>
        /// 矩阵最小列号。
        /// </summary>
        public int MinTileCol { get; set; }
        /// <summary>
        /// 矩阵最大列号。
        /// </summary>
        public int MaxTileCol { get; set; }
    }


    /// <summary>
    /// TileMatrixSet引用矩阵行列周期限制信息类
    /// </summary>
    public class TileMatrixSetLinkManaged
    {
        /// <summary>
        /// 引用矩阵的唯一标识。
        /// </summary>
        public string TileMatrixSet { get; set; }
        /// <summary>
        /// 按矩阵集合中矩阵的索引顺序提供的行列周期限制统计。
        /// 其中键为TileMatrix字符串，并非真正的整数。
        /// </summary>
        public Dictionary<string, TileMatrixLimitsManaged> Limits { get; set; }
    }


    /// <summary>
    /// WMTS图层样式类信息
    /// </summary>
    public class WMTSStyleManaged
    {
        /// <summary>
        /// 样式标识名。
        /// </summary>
        public string Identifier { get; set; }
        /// <summary>
        /// 样式标题。
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 样式摘要。
        /// </summary>
        public string Abstract { get; set; }
        /// <summary>
        /// 样式关键字列表。
        /// </summary>
        public List<string> Keywords { get; set; }
        /// <summary>
        /// 是否是默认样式。
        /// </summary>
        public bool IsDefault { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        /// <summary>
        /// 样式图例列表。
        /// </summary>
        public List<WMTSLegendURLManaged> LegendURLs { get; set; }
    }


    /// <summary>
    /// WMS地图图层类
    /// </summary>
    public class ZwMapWMSLayerManaged
    {
        /// <summary>
        /// 图层编号。通常在配置文件中担任区分后面两个重名的图层的任务。
        /// </summary>
        public int LayerID { get; set; }
        /// <summary>
        /// 实际的图层名。
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 图层标题。
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 图层摘要。
        /// </summary>
        public string Abstract { get; set; }
        /// <summary>
        /// 最小地图比例尺的分母。
        /// </summary>
        public double MinScaleDenominator { get; set; }
        /// <summary>
        /// 最大地图比例尺的分母。
        /// </summary>
        public double MaxScaleDenominator { get; set; }
        /// <summary>
        /// 图层关键字列表。
        /// </summary>
        public List<string> KeywordList { get; set; }
        /// <summary>
        /// 受支持的坐标参考系统列表。
        /// </summary>
        public List<string> Crs { get; set; }
        /// <summary>
        /// 标识符定制列表，用于指定可用于此图层的ID。
        /// </summary>
        public List<string> IdentifierAuthority { get; set; }
        /// <summary>
        /// 指定的坐标系统下的地图边框范围。
        /// </summary>
        public ZwMapRectangleManaged ExGeographicBoundingBox { get; set; }
        /// <summary>
        /// 不同坐标系统的地图边框范围，可能没有。
        /// </summary>
        public List<ZwMapBoundingBoxManaged> BoundingBoxes { get; set; }
        /// <summary>
        /// 包含的子图层类列表，可能没有。
        /// </summary>
        public List<ZwMapWMSLayerManaged> SubLayers { get; set; }
        /// <summary>
        /// 图层的来源信息，可能没有。
        /// </summary>
        public WMSLayerAttributionManaged Attribution { get; set; }
        /// <summary>
        /// 图层的授权网址信息，可能没有。
        /// </summary>
        public List<WMSLayerAuthorityUrlManaged> AuthorityUrl { get; set; }
        /// <summary>
        /// 图层的元数据网址信息，可能没有。
        /// </summary>
        public List<WMSLayerMetadataUrlManaged> MetadataUrl { get; set; }
        /// <summary>
        /// 图层的要素清单网址信息，可能没有。
        /// </summary>
        public List<WMSLayerFeatureListUrlManaged> FeatureListUrl { get; set; }
        /// <summary>
        /// 图层支持的样式定义类型，可能没有。
        /// </summary>
        public List<WMSLayerStyleManaged> Style { get; set; }
        /// <summary>
        /// 图层是否允许地图隐藏点击查询。
        /// </summary>
        public bool Queryable { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        /// <summary>
        /// 提示客户端应用拼图还是重画地图部分，目前未知效果。
        /// </summary>
        public uint Cascaded { get; set; }
        /// <summary>
        /// 图层是否允许地图返回透明部分（会发送背景色）。
        /// </summary>
        public bool Opaque { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        /// <summary>
        /// 图层是否允许地图返回子图层。
        /// </summary>
        public bool NoSubsets { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        /// <summary>
        /// 非零的时候，指定地图的固定宽度，单位像素。
        /// </summary>
        public uint FixedWidth { get; set; }
        /// <summary>
        /// 非零的时候，指定地图的固定高度，单位像素。
        /// </summary>
        public uint FixedHeight { get; set; }
    }

    /// <summary>
    /// WMTS地图图层类
    /// </summary>
    public class ZwMapWMTSTileLayerManaged
    {
        /// <summary>
        /// WMTS服务地址模式，关系服务的访问方式是直接REST还是KVP。
        /// </summary>
        public Enum TileMode { get; set; }
        /// <summary>
        /// 图层标识字符串。
        /// </summary>
        public string Identifier { get; set; }
        /// <summary>
        /// 图层标题。
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 图层摘要。
        /// </summary>
        public string Abstract { get; set; }
        /// <summary>
        /// 默认样式标识字符串。
        /// </summary>
        public string DefaultStyle { get; set; }
        /// <summary>
        /// 图层关键字列表。
        /// </summary>
        public List<string> KeywordList { get; set; }
        /// <summary>
        /// 图层支持的格式类型列表。
        /// </summary>
        public List<string> Format { get; set; }
        /// <summary>
        /// 图层支持的图元返回格式类型列表。
        /// </summary>
        public List<string> InfoFormats { get; set; }
        /// <summary>
        /// 图层支持的坐标系及其地图的最大边框范围，注意是整张地图的数值，而不是最小图层集第0层那几个瓦片的范围。
        /// </summary>
        public List<ZwMapBoundingBoxManaged> BoundingBoxes { get; set; }
        /// <summary>
        /// 图层简述的信息及数值是否可信（通常第一个就是所需要的），如果是否定的，那么应该从Matrixs元封套中获取完整的信息。
        /// </summary>
        public bool IsBoundingBoxesCredible { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        /// <summary>
        /// 这是个仅在XYZ模式下具有的属性，其值是经现实地图的测试所推导出来的，用来帮助调解与说明的。
        /// </summary>
        public int Dpi { get; set; }
        /// <summary>
        /// 图层中包含的样式定义列表，其中键是样式标识字符串。
        /// </summary>
        public Dictionary<string, WMTSStyleManaged> Styles { get; set; }
        /// <summary>
        /// 图层中包含的矩阵行列周期限制列表，其中键是矩阵集合标识字符串。
        /// </summary>
        public Dictionary<string, TileMatrixSetLinkManaged> MatrixSetLinks { get; set; }
        /// <summary>
        /// 图层支持的取图网址列表，其中键是网址的返回格式类型，注意类型不是格式类型。
        /// </summary>
        public Dictionary<string, string> GetTileURLs { get; set; }
        /// <summary>
        /// 图层支持的图元网址列表，其中键是网址的返回格式类型，注意类型不是格式类型。
        /// </summary>
        public Dictionary<string, string> GetFeatureInfoURLs { get; set; }
    }


    /// <summary>
    /// TileMatrix(X,Y,Z)类
    /// </summary>
    public class ZwMapTileMatrixManaged
    {
        /// <summary>
        /// 当前矩阵的标识字符串。
        /// </summary>
        public string Identifier { get; set; }
        /// <summary>
        /// 当前矩阵的标题。
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 当前矩阵的摘要。
        /// </summary>
        public string Abstract { get; set; }
        /// <summary>
        /// 当前矩阵的关键字列表。
        /// </summary>
        public List<string> KeywordList { get; set; }
        /// <summary>
        /// 地图比例尺的分母。
        /// </summary>
        public double ScaleDenominator { get; set; }
        /// <summary>
        /// 指定单位（例如刻度）取决于有关坐标参考系统所对应的单个像素占据物理空间的大小。
        /// </summary>
        public double PixelSize { get; set; }
        /// <summary>
        /// 左上角X坐标。
        /// </summary>
        public double TopLeftX { get; set; }
        /// <summary>
        /// 左上角Y坐标。
        /// </summary>
        public double TopLeftY { get; set; }
        /// <summary>
        /// 图片块宽度。
        /// </summary>
        public int TileWidth { get; set; }
        /// <summary>
        /// 图片块高度。
        /// </summary>
        public int TileHeight { get; set; }
        /// <summary>
        /// 从左到右的图片块数目。
        /// </summary>
        public int MatrixWidth { get; set; }
        /// <summary>
        /// 从上到下的图片块数目。
        /// </summary>
        public int MatrixHeight { get; set; }
        /// <summary>
        /// 方便理解而自己添加的一个整数，指明了这个矩阵类所在当前矩阵集合中的从上到下的索引值。
        /// </summary>
        public int Level { get; set; }
    }


    /// <summary>
    /// TileMatrixSet(X,Y,Zs)类
    /// </summary>
    public class ZwMapTileMatrixSetManaged
    {
        /// <summary>
        /// 当前矩阵集合的标识字符串。
        /// </summary>
        public string Identifier { get; set; }
        /// <summary>
        /// 当前矩阵集合的标题。
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 当前矩阵集合的摘要。
        /// </summary>
        public string Abstract { get; set; }
        /// <summary>
        /// 当前矩阵集合的坐标参考系统。
        /// </summary>
        public string Crs { get; set; }
        /// <summary>
        /// 当前矩阵集合的比例集定义字符串。
        /// </summary>
        public string WkScaleSet { get; set; }
        /// <summary>
        /// 当前矩阵集合的关键字列表。
        /// </summary>
        public List<string> KeywordList { get; set; }
        /// <summary>
        /// 当前矩阵集合中的矩阵类列表。
        /// 键是比例尺数值。
        /// </summary>
        public Dictionary<double, ZwMapTileMatrixManaged> TileMatrices { get; set; }
    }


    /// <summary>
    /// 下载信息结构
    /// </summary>
    public class ZwDownloadInfoManaged
    {
        /// <summary>
        /// 网址。
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// 代理网址。
        /// </summary>
        public string ProxyUrl { get; set; }
        /// <summary>
        /// 代理端口号。
        /// </summary>
        public int ProxyPort { get; set; }
        /// <summary>
        /// 代理认证用户名。
        /// </summary>
        public string ProxyUserName { get; set; }
        /// <summary>
        /// 代理认证密码。
        /// </summary>
        public string ProxyPassword { get; set; }
    }


    /// <summary>
    /// WMS/WMTS服务的具体请求类型信息类
    /// </summary>
    public class CapabilityRequestHTTPManaged
    {
        /// <summary>
        /// Get请求的网址。
        /// </summary>
        public string Get { get; set; }
        /// <summary>
        /// Post请求的网址。
        /// </summary>
        public string Post { get; set; }
    }


    /// <summary>
    /// WMS/WMTS服务的具体一种操作请求对应的操作类
    /// </summary>
    public class CapabilityRequestOperationManaged
    {
        /// <summary>
        /// 该种请求所支持的返回数据格式类型列表。
        /// </summary>
        public List<string> Format { get; set; }
        /// <summary>
        /// 该种请求所支持的HTTP请求类型列表。
        /// </summary>
        public List<CapabilityRequestHTTPManaged> DcpType { get; set; }
        /// <summary>
        /// 该种请求所支持的编码模式，目前未知具体作用。
        /// </summary>
        public List<string> AllowedEncodings { get; set; }
    }


    /// <summary>
    /// WMS/WMTS服务的请求类
    /// </summary>
    public class CapabilityRequestManaged
    {
        /// <summary>
        /// 地图请求操作类。
        /// </summary>
        public CapabilityRequestOperationManaged GetMap { get; set; }
        /// <summary>
        /// 图元查看请求操作类。
        /// </summary>
        public CapabilityRequestOperationManaged GetFeatureInfo { get; set; }
        /// <summary>
        /// 瓦片块（类型）请求操作类。
        /// </summary>
        public CapabilityRequestOperationManaged GetTile { get; set; }
        /// <summary>
        /// 图例（类型）请求操作类。
        /// </summary>
        public CapabilityRequestOperationManaged GetLegendGraphic { get; set; }
    }


    /// <summary>
    /// WMS能力解译类
    /// </summary>
    public class WMSCapabilitiesCapabilityManaged
    {
        /// <summary>
        /// 服务支持的请求包含的各种类型。
        /// </summary>
        public CapabilityRequestManaged Request { get; set; }
        /// <summary>
        /// 服务支持的格式列表。
        /// </summary>
        public List<string> ExceptionFormat { get; set; }
        /// <summary>
        /// 服务支持的地图图层列表，通常仅包含最顶层图层类。
        /// </summary>
        public List<ZwMapWMSLayerManaged> Layers { get; set; }
        /// <summary>
        /// 服务支持的地图图层列表，通常仅包含最顶层图层类。
        /// </summary>
        public List<ZwMapWMTSTileLayerManaged> TileLayers { get; set; }
        /// <summary>
        /// 服务支持的瓦片（类型）集合列表。
        /// </summary>
        public Dictionary<string, ZwMapTileMatrixSetManaged> TileMatrixSets { get; set; }
    }


    /// <summary>
    /// WMS服务类
    /// </summary>
    public class WMSCapabilitiesServiceManaged
    {
        /// <summary>
        /// 服务标题。
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 服务摘要。
        /// </summary>
        public string Abstract { get; set; }
        /// <summary>
        /// 费用信息。
        /// </summary>
        public string Fees { get; set; }
        /// <summary>
        /// 申请信息。
        /// </summary>
        public string AccessConstraints { get; set; }
        /// <summary>
        /// 当前服务的更多说明。
        /// </summary>
        public string OnlineResourceHref { get; set; }
        /// <summary>
        /// 服务的关键字列表。
        /// </summary>
        public List<string> KeywordList { get; set; }
        /// <summary>
        /// 支持图层数目限制（WFS相关）。
        /// </summary>
        public uint LayerLimit { get; set; }
        /// <summary>
        /// 地图最大像素宽度（WMS相关）。
        /// </summary>
        public uint MaxWidth { get; set; }
        /// <summary>
        /// 地图最大像素高度（WMS相关）。
        /// </summary>
        public uint MaxHeight { get; set; }
    }


    /// <summary>
    /// WMS能力结构类
    /// </summary>
    public class ZwWMSCapabilitiesStructManaged
    {
        /// <summary>
        /// 服务版本。
        /// </summary>
        public string Version { get; set; }
        /// <summary>
        /// 服务能力类。
        /// </summary>
        public WMSCapabilitiesCapabilityManaged Capability { get; set; }
        /// <summary>
        /// 服务类。
        /// </summary>
        public WMSCapabilitiesServiceManaged Service { get; set; }
    }


    /// <summary>
    /// WMS能力包装类
    /// </summary>
    public class ZwWMSCapabilitiesContentManaged
    {
        /// <summary>
        /// WMS能力结构类实例。
        /// 注意：使用历程中不会包含该实例，如有需要可以自行向此实例中更新对应内容。
        /// </summary>
        public ZwWMSCapabilitiesStructManaged Capabilities { get; set; }
        /// <summary>
        /// 来自服务的地图图层列表。
        /// </summary>
        public List<ZwMapWMSLayerManaged> Layers { get; set; }
        /// <summary>
        /// 来自服务的地图图层列表。
        /// </summary>
        public List<ZwMapWMTSTileLayerManaged> TileLayers { get; set; }
        /// <summary>
        /// 来自服务的瓦片（类型）集合列表。
        /// </summary>
        public Dictionary<string, ZwMapTileMatrixSetManaged> TileMatrixSets { get; set; }
    }


    /// <summary>
    /// 地图相关 封装函数调用辅助类
    /// </summary>
    public class ZwMapServiceUtilityManaged
    {
        /// <summary>
        /// 当前是否是调试模式。
        /// </summary>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsZwMapDebugMode()
        {
            // The result is marshalled as a one-byte bool. The value comes straight from the
            // native side and is not cached, so each call asks again.
            return Module1.IsZwMapDebugMode();
        }

        /// <summary>
        /// 获取当前计数值，该值为采用某一镜头级别查询地图数据的统计次数。
        /// 用于仅查询到部分地图数据的情形，通常有助于点击查询时调整查询结构的时间等待长度。
        /// </summary>
        /// <returns></returns>
        public static int GetCounter()
        {
            // The count is read fresh on every call. It reflects partial map queries at a given
            // view level, which is what makes it useful for tuning the wait length of a click
            // query.
            return Module1.GetCounter();
        }

        /// <summary>
        /// 自动设置天地图水印是否可见。
        /// </summary>
        /// <param name="visible"></param>
        public static void SetTiandituWaterMarkVisible([MarshalAs(UnmanagedType.U1)]bool visible)
        {
            // visible is passed as a one-byte bool to match the native parameter. The change
            // applies to all maps that carry the watermark, not just one of them.
            Module1.SetTiandituWaterMarkVisible(visible);
        }

        /// <summary>
        /// 自动刷新内存中的所有地图数据。
        /// </summary>
        public static void RefreshAllMaps()
        {
            // This refreshes every map held in memory in a single call. Calling it repeatedly
            // repeats the full refresh.
            Module1.RefreshAllMaps();
        }
    }


    /// <summary>
    /// 自定义地图服务配置信息类
    /// </summary>
    public class MapCustomServiceInfoManaged
    {
        /// <summary>
        /// 配置文件的版本号。
        /// </summary>
        public string ConfigVersion { get; set; }
        /// <summary>
        /// 当前文件的类型，通常是类似“Intranet”这样的字符串，但总体是一个自由解释的字符串。
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 服务名称。
        /// </summary>
        public string ServiceName { get; set; }
        /// <summary>
        /// 服务地址。
        /// </summary>
        public string ServiceUrl { get; set; }
        /// <summary>
        /// 服务版本。
        /// </summary>
        public string ServiceVersion { get; set; }
        /// <summary>
        /// 服务账户名。
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 服务账户的密码。
        /// </summary>
        public string UserPassword { get; set; }
        /// <summary>
        /// 这个一个附属功能，当设置为是的时候，在采用XYZ瓦片格式的时候，
        /// 会对所提交的地图查询网址解析出来的Y轴数值，进行如下计算：
        /// Y' = (1 &lt;&lt; level) -1 - Y
        /// 其中level是当前的镜头视野级别。
        /// </summary>
        public bool IsRevertYAxis { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        /// <summary>
        /// 最低显示级别数值，小于该值则自动隐藏图层。
        /// </summary>
        public int MinLevel { get; set; }
        /// <summary>
        /// 最高显示级别数值，大于该值则自动隐藏图层。
        /// </summary>
        public int MaxLevel { get; set; }
        /// <summary>
        /// 附加数据存储列表，可以用来保存一些特殊情况的数据，
        /// 例如保存离线地图集打开后的具体数据内容等等。
        /// </summary>
        public List<string> ExtraData { get; set; }

        /// <summary>
        /// 构造器
        /// </summary>
        public MapCustomServiceInfoManaged()
        {
            // The default config version is "1.0" for an instance that was not read from a file.
            ConfigVersion = "1.0";
            // "Unknown" is the placeholder Type until a real type string is assigned. Type is free
            // text, so this value is not checked against any list.
            Type = "Unknown";
            // A single empty string is shared by all the text fields below. Strings are immutable,
            // so assigning a new value to one field never affects the others.
            string empty = "";
            ServiceName = empty;
            ServiceUrl = empty;
            ServiceVersion = empty;
            // The credentials start as empty strings rather than null, so string operations on
            // them do not throw on a fresh instance.
            UserName = empty;
            UserPassword = empty;
            // When true, the Y value parsed from an XYZ tile URL is flipped per level. For
            // example, at level 3, Y' = (1 << 3) - 1 - Y = 7 - Y, so Y = 2 becomes 5 and Y = 0
            // becomes 7. With false, Y is used as parsed.
            IsRevertYAxis = false;
            // -1 means no lower level has been configured, as opposed to a real limit at level 0.
            MinLevel = -1;
            // -1 means no upper level has been configured. Both limits start at -1, so a default
            // instance does not describe a usable range until they are set.
            MaxLevel = -1;
            // The list starts empty rather than null, so callers can Add to it or enumerate it
            // without a null check. Capacity 0 allocates no backing array until the first item is
            // added.
            ExtraData = new List<string>(0);
        }
    }
}
