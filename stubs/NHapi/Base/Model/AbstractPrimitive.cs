// Stand-in for nHapi's NHapi.Base.Model.AbstractPrimitive: a data type holding one (unescaped) string value.
namespace NHapi.Base.Model
{
    public abstract class AbstractPrimitive : IType
    {
        public string Value { get; set; }

        public override string ToString() => Value;
    }
}
