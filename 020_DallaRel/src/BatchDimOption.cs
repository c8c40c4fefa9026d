namespace DallaRel
{
    /// <summary>
    /// 批量坐标标注选项
    /// </summary>
    class BatchDimOption
    {
    }
}
