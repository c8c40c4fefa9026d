/*
 * Static helpers for the drawing database. They compare file paths, resolve a database's document
 * path, look up ids in symbol tables and dictionaries, and read string data from xrecords and
 * anonymous-block xdata. They also create an entity of a given class in model space, check
 * extraction files, search for drawing files and build a UCS-to-WCS matrix. Most helpers report
 * failures through NetExceptionProcess and return false, null or ObjectId.Null. The dictionary
 * TryGetAt instead rethrows anything other than KeyNotFound, and StringToHandle lets parse errors
 * through.
 */
using EvnoTec.ZaldeLix.ApplicationServices;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.EditorInput;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Geometry;
using EvnoTec.ZaldeLix.Internal.PropertyInspector;
using Entity = EvnoTec.ZaldeLix.DatabaseServices.Entity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace EvnoTec.ZaldeLix.MidaVex
{
	public class MidaVexUtils
	{
		/// <summary>
		/// 统一的 DxDataLinkAdapterId 获取名称
		/// </summary>
		/// <returns></returns>
		public static string DxDataLinkAdapterId()
		{
			return "ZcDxDataAdapter";
		}

		/// <summary>
		/// filename 禁止大小写区分
		/// </summary>
		/// <param name="filename1"></param>
		/// <param name="filename2"></param>
		/// <returns></returns>
		public static bool AreFilesSame(string filename1, string filename2)
		{
			if (string.IsNullOrEmpty(filename1) || string.IsNullOrEmpty(filename2))
				return false;

			// GetFullPath resolves relative segments against the current directory, so
			// "a\..\B.DWG" and "b.dwg" compare equal after lowering. GetFullPath throws on an
			// invalid path, and that exception is not caught here.
			string full1 = Path.GetFullPath(filename1).ToLower();
			string full2 = Path.GetFullPath(filename2).ToLower();

			return full1.Equals(full2);
		}

		/// <summary>
		/// 获取数据库所对应的文件的全路径
		/// 先查找Document.Name, 如果有则返回它,
		/// 没有则获取Database.FileName, 再过滤是.ZS$情况
		/// </summary>
		/// <param name="db"></param>
		/// <returns></returns>
		public static string GetDatabaseFilename(Database db)
		{
			string filename = null;

			// An open document whose database has the same file is preferred, and its Name is
			// returned instead of the raw Filename.
			if (db != null && !string.IsNullOrEmpty(db.Filename))
			{
				foreach (Document doc in EvnoTec.ZaldeLix.ApplicationServices.Core.Application.DocumentManager)
				{
					if (AreFilesSame(doc.Database.Filename, db.Filename))
					{
						filename = doc.Name;
						break;
					}
				}
			}
			if (filename == null && db != null)
			{
				filename = db.Filename;
				// The suffix test is ordinal, so only a lowercase ".zs$" switches to
				// OriginalFileName.
				if (!string.IsNullOrEmpty(filename) && filename.EndsWith(".zs$", StringComparison.Ordinal))
					filename = db.OriginalFileName;
			}
			return filename;
		}

		/// <summary>
		/// try to get object id from symboltable
		/// </summary>
		/// <param name="id"></param>
		/// <param name="symbolTable"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public static bool TryGetAt(out ObjectId id, SymbolTable symbolTable, string name)
		{
			id = ObjectId.Null;
			if (symbolTable == null && string.IsNullOrEmpty(name))
				return false;

			// The indexer throws for an absent name. The exception is reported, and the method
			// returns false with id reset to ObjectId.Null.
			try
			{
				id = symbolTable[name];
				return true;
			}
			catch (System.Exception error)
			{
				Windows.Data.RibbonUpdataEngine.NetExceptionProcess(error);
				id = ObjectId.Null;
				return false;
			}
		}

		/// <summary>
		/// 从匿名块获取动态快的句柄, 非动态块返回0
		/// </summary>
		/// <param name="btr"></param>
		/// <returns></returns>
		public static Handle GetDynamicBlockHandleFromAnonymousBlock(BlockTableRecord btr)
		{
			// A non-anonymous block, missing xdata, or xdata with no handle entry all give handle
			// 0.
			if (btr.IsAnonymous == false)
				return new Handle(0);

			ResultBuffer rb = btr.GetXDataForApplication("AcDbBlockRepBTag");
			if (rb == null)
				return new Handle(0);

			foreach (TypedValue typedValue in rb)
			{
				if (typedValue.TypeCode == (int)DxfCode.ExtendedDataHandle)
				{
					// The first ExtendedDataHandle entry is parsed as hex, so "1A3" becomes handle
					// 419.
					return StringToHandle(typedValue.Value as string);
				}
			}

			return new Handle(0);
		}

		/// <summary>
		/// try to get object id from dictionary
		/// </summary>
		/// <param name="dictionary"></param>
		/// <param name="entry"></param>
		/// <param name="id"></param>
		/// <returns></returns>
		public static bool TryGetAt(DBDictionary dictionary, string entry, out ObjectId id)
		{
			id = ObjectId.Null;
			if (dictionary == null)
				return false;

			try
			{
				id = dictionary.GetAt(entry);
				return true;
			}
			catch (System.Exception error)
			{
				// Only a Runtime.Exception with KeyNotFound counts as a missing entry. For any
				// other exception type the ?. yields null, which fails the comparison, so that
				// exception is rethrown.
				var zex = error as Runtime.Exception;
				if (zex?.ErrorStatus == ErrorStatus.KeyNotFound)
				{
					return false;
				}

				// 没处理的就抛出去吧
				throw error;
			}
		}

		/// <summary>
		/// 拿Dictionary内的Xrecord第一个String Data 作为返回值
		/// </summary>
		/// <param name="dictionary"></param>
		/// <param name="entry"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool TryGetDictFirstString(DBDictionary dictionary, string entry, out string value)
		{
			value = null;
			if (dictionary == null || string.IsNullOrEmpty(entry))
				return false;

			// A missing entry, a null id, or an object that is not an Xrecord all return false
			// with value left null.
			if (!TryGetAt(dictionary, entry, out ObjectId id) || id.IsNull)
				return false;

			Xrecord xrecord = id.GetObject(OpenMode.ForRead) as Xrecord;
			if (xrecord == null)
				return false;

			// always use the first string value
			try
			{
				// The enumerator is disposed by using. If the value read is not a string, value
				// becomes null while the method still returns true.
				using (XrecordEnumerator xrit = xrecord.GetEnumerator())
				{
					if (xrit != null)
					{
						value = xrit.Current.Value as string;
						return true;
					}
				}
			}
			catch (System.Exception error)
			{
				Windows.Data.RibbonUpdataEngine.NetExceptionProcess(error);
				// 此情况似乎不需要抛出异常
			}

			return false;
		}

		/// <summary>
		/// 获取Xrecord数据列表, 假设全部都是String, 否则false
		/// </summary>
		/// <param name="xrecordId"></param>
		/// <param name="strs"></param>
		/// <returns></returns>
		public static bool TryGetXrecordStringList(ObjectId xrecordId, out string[] strs)
		{
			strs = null;
			if (!xrecordId.IsValid)
				return false;

			List<string> lsts = new List<string>();

			try
			{
				// An object that is not an Xrecord returns false with strs left null.
				Xrecord xrecord = xrecordId.GetObject(OpenMode.ForRead) as Xrecord;
				if (xrecord != null)
				{
					TypedValue[] tvns = xrecord.Data.AsArray();
					foreach (var tvn in tvns)
					{
						// Each TypedValue takes one slot, with null for a non-string value, so a
						// record of 3 values always yields a 3-element array.
						lsts.Add(tvn.Value as string);
					}

					strs = lsts.ToArray();

					return true;
				}
			}
			catch (System.Exception error)
			{
				Windows.Data.RibbonUpdataEngine.NetExceptionProcess(error);
			}
			return false;
		}

		/// <summary>
		/// 字符串形式的句柄 转化为 Handle, 注意是16进制, 也可能转化报错出异常
		/// </summary>
		/// <param name="strHandle"></param>
		/// <returns></returns>
		public static Handle StringToHandle(string strHandle)
		{
			// Parses base 16, so "FF" gives 255. Non-hex text throws FormatException, while a null
			// string gives handle 0.
			return new Handle(Convert.ToInt64(strHandle, 16));
		}

		/// <summary>
		/// 按RXClass在模型空间创建实体
		/// </summary>
		/// <param name="database"></param>
		/// <param name="rxClass"></param>
		/// <returns></returns>
		public static ObjectId CreateEntity(Database database, RXClass rxClass)
		{
			ObjectId id = ObjectId.Null;

			if (database == null || rxClass == null)
			{
				return id;
			}

			// Creation runs in two stages. TryToCreateEnt is tried first. The fallback below runs
			// only if that gives a null id or no entity.
			Entity ent = null;

			// -----------------------------1------------------------
			// 这个函数内部会对一些类进行退化, 比如lightWeightPolyline退化成polyline, 
			// 只有给的数据有效的情况下才有效, 
			// 对于LightWeightPolyline数据不足的情况下会用empty的Polyline代替
			try
			{
				id = ObjectPropertyManagerProperties.TryToCreateEnt(rxClass, database, ref ent, "");
			}
			catch (System.Exception error)
			{
				Windows.Data.RibbonUpdataEngine.NetExceptionProcess(error);
				id = ObjectId.Null;
			}

			// -----------------------------2------------------------
			// 创建不成功退回默认操作, 主要应对以下情况
			// 1. Block的情况
			if (id.IsNull || ent == null)
			{
				// The fallback uses its own transaction, which is committed on success. On any
				// failure the error is reported and the transaction is aborted.
				using (Transaction tr = database.TransactionManager.StartTransaction())
				{
					try
					{
						BlockTable bt = tr.GetObject(database.BlockTableId, OpenMode.ForWrite) as BlockTable;

						BlockTableRecord btr = bt[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite) as BlockTableRecord;

						// If rxClass does not create an Entity, ent is null and nothing is
						// appended, so id keeps its value from the first stage.
						ent = rxClass.Create() as Entity;

						// -------------------------3-----------------------
						// 1. 先处理BlockReference rxClass的问题.
						// 2. 其他需要用到(如1 blockTable)及blockTableRecord追加情况的
						// 使用 IsNeedFixedBlockTableRecord 方法来确定
						if (string.Compare(rxClass.Name, "AcDbBlockReference") == 0 || ObjectPropertyManagerProperties.IsNeedFixedBlockTableRecord(rxClass, ent))
						{
							// only for block
							BlockReference br = ent as BlockReference;
							if (null != br)
							{
								BlockTableRecord tblrthe = new BlockTableRecord();

								// 这句很关键保证每个Block都有一个独立的btr, 否则会BlockTableRecord持有一个空的bt, 从而报错
								tblrthe.Name = "*U";

								// The record is added to the block table and registered with the
								// transaction before br.BlockTableRecord takes its Id.
								bt.Add(tblrthe);

								tr.AddNewlyCreatedDBObject(tblrthe, true);

								br.BlockTableRecord = tblrthe.Id;
							}
						}

						if (null != ent)
						{
							// AppendEntity returns the new id, which becomes the result once the
							// transaction commits.
							id = btr.AppendEntity(ent);
							tr.AddNewlyCreatedDBObject(ent, true);
						}

						tr.Commit();
					}
					catch (System.Exception error)
					{
						Windows.Data.RibbonUpdataEngine.NetExceptionProcess(error);
						tr.Abort();
					}
				}
			}

			return id;
		}

		/// <summary>
		/// 尝试从文件读取ZEXT数据，不过不能序列化的数据则会抛错
		/// 只是为了验证文件的有效性
		/// </summary>
		/// <param name="fullPath"></param>
		/// <returns></returns>
		public static bool IsZextFileValid(string fullPath)
		{
			try
			{
				if (!File.Exists(fullPath))
					return false;

				// Load is called only to see whether it throws. The loaded data is discarded, and
				// any exception gives false.
				new MidaVexDataExtractionManager().Load(fullPath);
				return true;
			}
			catch (System.Exception error)
			{
				Windows.Data.RibbonUpdataEngine.NetExceptionProcess(error);
				return false;
			}
		}

		/// <summary>
		/// 尝试从文件读取ZEX数据，如果数据类型不对则会抛错
		/// 只是为了验证文件的有效性
		/// </summary>
		/// <param name="fullPath"></param>
		/// <returns></returns>
		public static bool IsZexFileValid(string fullPath)
		{
			if (!File.Exists(fullPath))
			{
				return false;
			}

			XmlReaderSettings settings = new XmlReaderSettings
			{
				IgnoreWhitespace = true,
				IgnoreComments = true,
				IgnoreProcessingInstructions = true
			};

			// base on xml standards
			try
			{
				// The first attempt lets XmlReader read the file and detect its encoding. Only an
				// XmlException leads to the retry, and other failures return false.
				using (var reader = XmlReader.Create(fullPath, settings))
				{
					reader.MoveToContent();
					new MidaVexLegacyDataExtractionSettings().ReadXml(reader);
				}

				return true;
			}
			// 直接使用Stream流read
			// 注意: with coding utf-8 test ok
			// 这种情况对非通用xml的文档是有效的 -- MyTestExcelData.zex
			catch (XmlException)
			{
				try
				{
					// The retry decodes with Encoding.Default instead of the detected encoding.
					// FileShare.ReadWrite lets a file that another process holds open for writing
					// still be read.
					using (var fs = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
					using (var sr = new StreamReader(fs, Encoding.Default))
					using (var reader = XmlReader.Create(sr, settings))
					{
						reader.MoveToContent();
						new MidaVexLegacyDataExtractionSettings().ReadXml(reader);
					}

					return true;
				}
				catch (System.Exception ex)
				{
					// A failure on the retry is reported and falls through to return false.
					Windows.Data.RibbonUpdataEngine.NetExceptionProcess(ex);
				}
			}
			catch (System.Exception error)
			{
				Windows.Data.RibbonUpdataEngine.NetExceptionProcess(error);
			}

			return false;
		}

		/// <summary>
		/// Excel内某单元格内的文本内容有可能含有【反斜杠】号，如果直接用它来作为文件名路径的一部分，将会出错。
		///
		/// 故对内容中的所有 \ 符号进行转义。
		/// </summary>
		/// <param name="rawString"></param>
		/// <returns></returns>
		public static string AdaptTableContentStr(string rawString)
		{
			if (string.IsNullOrEmpty(rawString))
				return rawString;

			// Each backslash is doubled, so a\b becomes a\\b. Null or empty input is returned
			// unchanged.
			rawString = rawString.Replace("\\", "\\\\");
			return rawString;
		}

		/// <summary>
		/// <para>folderPath</para>
		/// <para>wildcardPattern: 注意与ListBox里文件扩展名搜索的逻辑是一致的</para>
		/// <para>包含子目录</para>
		/// </summary>
		/// <param name="folderPath"></param>
		/// <param name="wildcardPattern"></param>
		/// <param name="includeSubFolders"></param>
		/// <returns></returns>
		public static List<string> SearchTargetDrawingFiles(string folderPath, string wildcardPattern, bool includeSubFolders)
		{
			// An empty pattern searches "*.dwg". A pattern without a dot gets ".dwg" appended, so
			// "plan*" becomes "plan*.dwg". A pattern with another extension has it replaced, so
			// "a*.txt" becomes "a*.dwg". A pattern already ending in ".dwg", in any case, is kept.
			string extension = ".dwg";
			string searchPattern = "*" + extension;

			// 带上正向模糊匹配
			if (!string.IsNullOrEmpty(wildcardPattern))
			{
				// 可能带入"dwg"这样的纯扩展名情况
				string tmpWildcardPattern = wildcardPattern.Trim();

				int indexOfDot = tmpWildcardPattern.LastIndexOf('.');
				if (indexOfDot == -1)
				{
					tmpWildcardPattern += extension;
				}
				else if (!tmpWildcardPattern.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
				{
					// 如果扩展名不匹配, 则替换它
					int alter = tmpWildcardPattern.LastIndexOf('.');
					tmpWildcardPattern = tmpWildcardPattern.Substring(0, alter) + extension;
				}

				searchPattern = tmpWildcardPattern;
			}

			// folderPath must exist, since EnumerateFiles throws otherwise and nothing here
			// catches it.
			var allFiles = System.IO.Directory.EnumerateFiles(folderPath, searchPattern, includeSubFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);

			List<string> validFiles = new List<string>();
			foreach (string file in allFiles)
			{
				// The suffix is checked again because a three-letter extension in a search pattern
				// also matches longer ones such as ".dwgx".
				if (file.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
				{
					validFiles.Add(file);
				}
			}

			return validFiles;
		}

		/// <summary>
		/// Collects all the actually "drawn" entities types.
		/// </summary>
		/// <param name="rxclass"></param>
		/// <returns>
		///		true: if the rxclass is one of the drawn types.
		///		false: o/w.
		/// </returns>
		public static bool IsMultiFormEntityClass(RXClass rxclass)
		{
			if (rxclass == null)
				return false;

			// Only the class registered for Polyline returns true, and a null class returns false.
			if (rxclass == RXObject.GetClass(typeof(Polyline)))
				return true;

			return false;
		}

		/// <summary>
		/// 把UCS下的坐标下转化到WCS下，用矩阵运算法则提高效率
		/// </summary>
		/// <param name="db"></param>
		/// <returns></returns>
		public static Matrix3d GetUcsToWcsMatrix(Database db)
		{
			// 安全性检测
			if (db == null)
			{
				return Matrix3d.Identity;
			}

			// 获得改正后UCSX,UCSY,UCSZ 所指向的方向
			Point3d orig = db.Ucsorg; // Origin
			Vector3d xdir = db.Ucsxdir; // xdir
			Vector3d ydir = db.Ucsydir;   // ydir
			Vector3d zdir = xdir.CrossProduct(ydir);     // zdir

			// 构造四维矩阵 use assignment
			Matrix3d mtx = new Matrix3d(new double[]
			{
				xdir.X, ydir.X, zdir.X, orig.X,
				xdir.Y, ydir.Y, zdir.Y, orig.Y,
				xdir.Z, ydir.Z, zdir.Z, orig.Z,
				0, 0, 0, 1
			});

			return mtx;
		}
	}
}
