/*
 * Lets bake code hand results to a visualiser and toggle drawing.
 */
namespace Base.Nav
{
    public interface IBakeVisualiser
    {
        bool Draw { get; set; }
        void Load(BakeData data, BakeArea area, BakeConfig config);
    }
}
