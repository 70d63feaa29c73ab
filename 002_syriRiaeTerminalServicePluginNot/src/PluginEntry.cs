/*
 * Records waiting-room check-ins for the host application. Each check-in appends the appointment
 * ID to a text file in the settings directory and builds a toast notification. Init must run
 * before any check-in because it stores the directory that CheckinToWaitingRoom reads. Until Init
 * runs, that directory is null, and the directory or path calls then throw ArgumentNullException.
 * IsSupported tells the host which calls this plugin handles.
 */
using syriRia.eTerminalService.Core.Model;
using syriRia.eTerminalService.ExternalAPI;
using syriRia.eTerminalService.InternalAPI;
using System;
using System.Collections.Generic;
using System.IO;

namespace syriRia.eTerminalService.Plugin.Notification
{
  public class PluginEntry : IBaseLayerInt, IDatalayerInt
  {
    /// <summary>
    /// A fixed GUID parsed once and returned by PluginID, so every instance reports the same
    /// identity.
    /// </summary>
    public static readonly Guid PluginIdent = Guid.Parse("515F0B63-DEB0-4E31-80FB-DC0E06BE12B2");

    public Guid PluginID => PluginIdent;
    public PluginTypeEnum PluginType
    {
      get
      {
        return PluginTypeEnum.TYPE_OTHER;
      }
    }

    public PluginSubTypeEnum PluginSubType => PluginSubTypeEnum.PST_DATA;

    public string PluginName => "zenroRen";

    /// <summary>
    /// Reports ready regardless of whether Init has run.
    /// </summary>
    public bool IsReady => true;

    /// <summary>
    /// The settings directory, written by Init and read on every check-in; it is null until Init
    /// runs.
    /// </summary>
    private string _DIR;

    public void Init(IPluginLogger logger, string settingsDir, eTInternalModuleConfig config)
    {
      _DIR = settingsDir;
    }

    public void CheckinToWaitingRoom(eTSessionReference reference, eTCheckinMessage message, eTCheckinResult extResponse)
    {
      // Creating a missing directory first keeps AppendAllText from throwing
      // DirectoryNotFoundException; CreateDirectory also creates any missing parent folders.
      if (!Directory.Exists(_DIR))
        Directory.CreateDirectory(_DIR);

      // AppendAllText creates the file if it is absent and adds one line per call. For example,
      // appointment 42 adds "ID: 42" followed by a newline, and checking in the same appointment
      // twice writes the line twice.
      File.AppendAllText(Path.Combine(_DIR, "nofification.txt"), "ID: " + message.Appointment.AppointmentID + Environment.NewLine); 

      // Describes a toast with a circle-cropped logo, two text lines, an attribution line, a reply
      // text box, a reply button and the instant-message sound.
      ToastContent content = new ToastContent()
            {
                Launch = "alex",
                Visual = new ToastVisual
                {
                    BindingGeneric = new ToastBindingGeneric
                    {
                        AppLogoOverride = new ToastGenericAppLogo()
                        {
                            HintCrop = ToastGenericAppLogoCrop.Circle,
                            Source = "http://i.pinimg.com/originals/ca/76/0b/ca760b70976b52578da88e06973af542.jpg"
                        },
                        Children =
                        {
                            new AdaptiveText()
                            {
                                Text = "New message from Alex"
                            },

                            new AdaptiveText()
                            {
                                Text = "NotificationsExtensions is great!"
                            }
                        },

                        Attribution = new ToastGenericAttributionText
                        {
                            Text = "Alert"
                        }
                    }
                },
                Actions = new ToastActionsCustom()
                {
                    Inputs =
                    {
                        new ToastTextBox("tbReply")
                        {
                            PlaceholderContent = "Type a response"
                        }
                    },

                    Buttons =
                    {
                        new ToastButton("reply", "reply")
                        {
                            // The button is activated in the background. TextBoxId must equal the
                            // id given to the ToastTextBox above ("tbReply") so the button is tied
                            // to that input.
                            ActivationType = ToastActivationType.Background,
                            ImageUri = "Assets/QuickReply.png",
                            TextBoxId = "tbReply"
                        }
                    }
                },
                Audio = new ToastAudio()
                {
                    Src = new Uri("ms-winsoundevent:Notification.IM")
                }
            };

            // Renders the toast description into its notification XML.
            content.GetContent();

        }

    public void CreateAdhocAppointment(eTSessionReference reference, eTInfoMessage message, eTAdhocAppointment extResponse)
    {
      throw new NotImplementedException();
    }

    public void GetAppointments(eTSessionReference reference, DateTime appointmentDate, eTPatient patient, eTAppointmentResult extResponse)
    {
      throw new NotImplementedException();
    }

    public void GetAppointmentsByID(eTSessionReference reference, DateTime startDate, string patientID,
        long skip, long results, IEnumerable<eTAppointment> extResponse)
    {
      throw new NotImplementedException();
    }

    public void GetCheckinState(eTSessionReference reference, DateTime appointmentDate, eTPatient patient, IEnumerable<eTEnvironmentRoomEntry> extResponse)
    {
      throw new NotImplementedException();
    }

    public void SendInfoMessage(eTSessionReference reference, eTInfoMessageResult extResponse)
    {
      throw new NotImplementedException();
    }

    public void SendFeedbackMessage(eTSessionReference reference, eTFeedbackMessage extResponse)
    {
      throw new NotImplementedException();
    }

    public bool IsSupported(string funcName)
    {
      // List.Contains uses case-sensitive ordinal string equality, so only the exact name
      // "CheckinToWaitingRoom" returns true, while "checkintowaitingroom" returns false. Using
      // nameof keeps the string in step if the method is renamed.
      return new List<string>() { nameof(CheckinToWaitingRoom) }.Contains(funcName);
    }

    public void CreateSession(eTSessionReference reference, eTJWTAuthToken token, eTSessionType expected, eTSession extResponse, Exception exResponse)
    {
      throw new NotImplementedException();
    }

    public void CloseSession(eTSessionReference reference, eTAuthToken token, eTInteruptionReason reason, eTSessionType expected, eTCloseSessionExtResponse extResponse, Exception exResponse)
    {
      throw new NotImplementedException();
    }
  }
}
