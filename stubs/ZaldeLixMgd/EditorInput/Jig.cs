// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.EditorInput): jigs. The stand-in has no mouse: each
// sample is a point typed on the command line.
using System;
using EvnoTec.ZaldeLix.DatabaseServices;
using EvnoTec.ZaldeLix.Geometry;

namespace EvnoTec.ZaldeLix.EditorInput
{
    public enum SamplerStatus
    {
        OK = 0,
        NoChange = 1,
        Cancel = 2,
    }

    [Flags]
    public enum UserInputControls
    {
        Accept3dCoordinates = 128,
        NoZeroResponseAccepted = 2,
        NoNegativeResponseAccepted = 4,
        NullResponseAccepted = 1,
        GovernedByOrthoMode = 1024,
        GovernedByUCSDetect = 4096,
        NoDwgLimitsChecking = 16,
        AcceptOtherInputString = 2048,
        AcceptMouseUpAsPoint = 256,
    }

    public partial class JigPromptOptions
    {
        public JigPromptOptions() { }

        public JigPromptOptions(string message)
        {
            Message = message;
        }

        public string Message { get; set; }

        public UserInputControls UserInputControls { get; set; }

        public KeywordCollection Keywords { get; } = new KeywordCollection();
    }

    public partial class JigPromptPointOptions : JigPromptOptions
    {
        public JigPromptPointOptions() { }

        public JigPromptPointOptions(string message) : base(message) { }

        public Point3d BasePoint { get; set; }

        public bool UseBasePoint { get; set; }
    }

    public partial class JigPrompts
    {
        internal JigPrompts() { }

        public PromptPointResult AcquirePoint(JigPromptPointOptions options)
        {
            return Editor.ReadPoint(options.Message);
        }

        public PromptPointResult AcquirePoint(string message)
        {
            return Editor.ReadPoint(message);
        }
    }

    public abstract partial class Jig
    {
        protected abstract SamplerStatus Sampler(JigPrompts prompts);

        internal abstract PromptResult Run();

        internal SamplerStatus Sample(JigPrompts prompts)
        {
            return Sampler(prompts);
        }
    }

    public abstract partial class EntityJig : Jig
    {
        protected EntityJig(Entity entity)
        {
            Entity = entity;
        }

        public Entity Entity { get; }

        protected abstract bool Update();

        /// <summary>Samples until the jig takes a new input (then updates its entity) or is cancelled.</summary>
        internal override PromptResult Run()
        {
            var prompts = new JigPrompts();
            while (true)
            {
                switch (Sample(prompts))
                {
                    case SamplerStatus.OK:
                        Update();
                        return new PromptResult(PromptStatus.OK, null);
                    case SamplerStatus.Cancel:
                        return new PromptResult(PromptStatus.Cancel, null);
                }
            }
        }
    }
}
