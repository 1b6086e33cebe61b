/*
 * Declares an empty class with only a parameterless constructor.
 */
namespace RENRILIA.Cargo.NetFax
{
    class FaxClose
    {
        public FaxClose()
        { }
    }
}
