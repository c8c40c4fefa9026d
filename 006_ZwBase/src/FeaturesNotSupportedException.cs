/*
 * A fatal ZwException whose message joins the feature name with its planned support date, which is
 * also kept in SupportedDate. Utility throws it while a feature's release date lies ahead.
 */
using System;
using ZwBase.Metadata;

namespace ZwBase
{
    [ProgramInfo("EvdeVio", "0.1")]
    public class FeaturesNotSupportedException : ZwException
    {
        public FeaturesNotSupportedException(string cls, string func, string features, DateTime supportDate) :
            base(cls, func, string.Format("{0} is not supported yet, it will supported at {1}", features, supportDate.ToString()), FaultLevel.fatal)
        {
            m_dtDatePlanToSupport = supportDate;
        }

        public DateTime SupportedDate { get { return m_dtDatePlanToSupport; } }

        private DateTime m_dtDatePlanToSupport;
    }
}
