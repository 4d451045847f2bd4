// Stand-in for HOTween 1.x (Holoville.HOTween.SequenceParms): the settings of a Sequence.
namespace Holoville.HOTween
{
    public class SequenceParms
    {
        internal int loops = 1;

        /// <summary>Number of loops; -1 loops forever.</summary>
        public SequenceParms Loops(int p_loops)
        {
            loops = p_loops;
            return this;
        }
    }
}
