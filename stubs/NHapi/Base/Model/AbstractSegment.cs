// Stand-in for nHapi's NHapi.Base.Model.AbstractSegment: fields created on first access; a field whose type
// isn't declared is held as ST.
using NHapi.Model.V25.Datatype;

namespace NHapi.Base.Model
{
    public abstract class AbstractSegment : ISegment
    {
        private readonly string mName;
        private readonly Type[] mFieldTypes;
        private readonly List<List<IType>> mFields = new List<List<IType>>();

        /// <summary>
        /// fieldTypes[0] is the type of field 1; null stands for ST.
        /// </summary>
        protected AbstractSegment(string name, params Type[] fieldTypes)
        {
            mName = name;
            mFieldTypes = fieldTypes;
        }

        public string GetStructureName() => mName;

        public int NumFields() => mFields.Count;

        public IType GetField(int number, int repetition)
        {
            var reps = GetRepetitions(number);
            while (reps.Count <= repetition)
            {
                var type = number <= mFieldTypes.Length ? mFieldTypes[number - 1] : null;
                reps.Add((IType)Activator.CreateInstance(type ?? typeof(ST)));
            }
            return reps[repetition];
        }

        public IType[] GetField(int number) => number <= mFields.Count ? mFields[number - 1].ToArray() : new IType[0];

        private List<IType> GetRepetitions(int number)
        {
            if (number < 1)
            {
                throw new HL7Exception($"Field {number} of {mName} does not exist");
            }
            while (mFields.Count < number)
            {
                mFields.Add(new List<IType>());
            }
            return mFields[number - 1];
        }
    }
}
