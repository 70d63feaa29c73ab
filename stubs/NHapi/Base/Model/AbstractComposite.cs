// Stand-in for nHapi's composite data types: components in their HL7 order (component 1 at index 0).
namespace NHapi.Base.Model
{
    public abstract class AbstractComposite : IType
    {
        protected AbstractComposite(params IType[] components)
        {
            Components = components;
        }

        public IType[] Components { get; }

        public IType this[int index] => Components[index];
    }
}
