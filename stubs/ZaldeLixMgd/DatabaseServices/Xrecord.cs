// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.DatabaseServices): typed values, result buffers and
// xrecords.
using System;
using System.Collections;
using System.Collections.Generic;

namespace EvnoTec.ZaldeLix.DatabaseServices
{
    public enum DxfCode : short
    {
        Invalid = -9999,
        Start = 0,
        Text = 1,
        XRefPath = 1,
        AttributeTag = 2,
        ShapeName = 2,
        BlockName = 2,
        SymbolTableName = 2,
        MlineStyleName = 2,
        SymbolTableRecordName = 2,
        Description = 3,
        TextFontFile = 3,
        AttributePrompt = 3,
        LinetypeProse = 3,
        DimStyleName = 3,
        DimPostString = 3,
        CLShapeText = 9,
        XCoordinate = 10,
        YCoordinate = 20,
        ZCoordinate = 30,
        Elevation = 38,
        Thickness = 39,
        Real = 40,
        TxtSize = 40,
        ViewportHeight = 40,
        Angle = 50,
        Visibility = 60,
        Int16 = 70,
        Int32 = 90,
        Subclass = 100,
        ControlString = 102,
        SoftPointerId = 330,
        HardPointerId = 340,
        SoftOwnershipId = 350,
        HardOwnershipId = 360,
        LayerName = 8,
        Color = 62,
        LinetypeName = 6,
        Int64 = 160,
        Handle = 5,
        Comment = 999,
        ExtendedDataAsciiString = 1000,
        ExtendedDataRegAppName = 1001,
        ExtendedDataControlString = 1002,
        ExtendedDataLayerName = 1003,
        ExtendedDataBinaryChunk = 1004,
        ExtendedDataHandle = 1005,
        ExtendedDataXCoordinate = 1010,
        ExtendedDataWorldXCoordinate = 1011,
        ExtendedDataWorldXDisp = 1012,
        ExtendedDataWorldXDir = 1013,
        ExtendedDataYCoordinate = 1020,
        ExtendedDataWorldYCoordinate = 1021,
        ExtendedDataWorldYDisp = 1022,
        ExtendedDataWorldYDir = 1023,
        ExtendedDataZCoordinate = 1030,
        ExtendedDataWorldZCoordinate = 1031,
        ExtendedDataWorldZDisp = 1032,
        ExtendedDataWorldZDir = 1033,
        ExtendedDataReal = 1040,
        ExtendedDataDist = 1041,
        ExtendedDataScale = 1042,
        ExtendedDataInteger16 = 1070,
        ExtendedDataInteger32 = 1071,
    }

    public partial struct TypedValue
    {
        public TypedValue(int typeCode, object value)
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public TypedValue(int typeCode) : this(typeCode, null) { }

        public short TypeCode { get; }

        public object Value { get; }

        public override string ToString()
        {
            return "(" + TypeCode + "," + Value + ")";
        }
    }

    public partial class ResultBuffer : IEnumerable<TypedValue>, IDisposable
    {
        private readonly List<TypedValue> m_values = new List<TypedValue>();

        public ResultBuffer() { }

        public ResultBuffer(params TypedValue[] values)
        {
            m_values.AddRange(values);
        }

        public void Add(TypedValue value)
        {
            m_values.Add(value);
        }

        public TypedValue[] AsArray()
        {
            return m_values.ToArray();
        }

        public ResultBufferEnumerator GetEnumerator()
        {
            return new ResultBufferEnumerator(m_values);
        }

        IEnumerator<TypedValue> IEnumerable<TypedValue>.GetEnumerator()
        {
            return GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose() { }
    }

    public partial class ResultBufferEnumerator : IEnumerator<TypedValue>
    {
        private readonly List<TypedValue> m_values;
        private int m_index = -1;

        internal ResultBufferEnumerator(List<TypedValue> values)
        {
            m_values = values;
        }

        public TypedValue Current
        {
            get { return m_values[m_index]; }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            return ++m_index < m_values.Count;
        }

        public void Reset()
        {
            m_index = -1;
        }

        public void Dispose() { }
    }

    public partial class Xrecord : DBObject
    {
        public ResultBuffer Data { get; set; } = new ResultBuffer();

        public XrecordEnumerator GetEnumerator()
        {
            return new XrecordEnumerator(new List<TypedValue>(Data == null ? new TypedValue[0] : Data.AsArray()));
        }
    }

    public partial class XrecordEnumerator : ResultBufferEnumerator
    {
        internal XrecordEnumerator(List<TypedValue> values) : base(values) { }
    }
}
