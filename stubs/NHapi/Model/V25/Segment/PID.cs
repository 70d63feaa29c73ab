// Stand-in for nHapi's NHapi.Model.V25.Segment.PID: HL7 v2.5 segment PID (Patient Identification), typed up to the last field the
// plugin uses (fields typed null are held as ST).
using NHapi.Base.Model;
using NHapi.Model.V25.Datatype;

namespace NHapi.Model.V25.Segment
{
    public class PID : AbstractSegment
    {
        public PID() : base("PID", typeof(SI), typeof(CX), typeof(CX), null, typeof(XPN), null, typeof(TS), typeof(IS), null, null, null, null, typeof(XTN))
        {
        }

        public SI SetIDPID => (SI)GetField(1, 0);
        public CX PatientID => (CX)GetField(2, 0);
        public CX GetPatientIdentifierList(int rep) => (CX)GetField(3, rep);
        public XPN GetPatientName(int rep) => (XPN)GetField(5, rep);
        public TS DateTimeOfBirth => (TS)GetField(7, 0);
        public IS AdministrativeSex => (IS)GetField(8, 0);
        public XTN[] GetPhoneNumberHome() => GetField(13).Cast<XTN>().ToArray();
    }
}
