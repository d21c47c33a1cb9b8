using System.Threading.Tasks;

namespace Module.Core.Animations.Base
{
    /// <summary>
    /// An animation that a BeginAnimation trigger action starts.
    /// </summary>
    public abstract class AnimationBase
    {
        public abstract Task Begin();
    }
}
