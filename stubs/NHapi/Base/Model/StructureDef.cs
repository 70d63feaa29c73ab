// Stand-in for nHapi's group bookkeeping: one declared child (segment or group) of a message or group.
namespace NHapi.Base.Model
{
    internal class StructureDef
    {
        public StructureDef(string name, Type type, bool required, bool repeating)
        {
            Name = name;
            Type = type;
            Required = required;
            Repeating = repeating;
        }

        public string Name { get; }
        public Type Type { get; }
        public bool Required { get; }
        public bool Repeating { get; }
        public bool IsGroup => typeof(AbstractGroup).IsAssignableFrom(Type);

        /// <summary>
        /// A segment is named by its class (PID), a group by its class less the message prefix
        /// (SIU_S12_GENERAL_RESOURCE is GENERAL_RESOURCE).
        /// </summary>
        public static string NameOf(Type type)
        {
            if (typeof(AbstractGroup).IsAssignableFrom(type) && !typeof(AbstractMessage).IsAssignableFrom(type))
            {
                return string.Join("_", type.Name.Split('_').Skip(2));
            }
            return type.Name;
        }

        public IStructure Create() => Type == typeof(GenericSegment) ? new GenericSegment(Name) : (IStructure)Activator.CreateInstance(Type);
    }
}
