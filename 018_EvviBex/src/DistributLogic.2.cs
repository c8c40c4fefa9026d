namespace EvviBex
{
    public partial class DistributLogic
    {

    }
}
