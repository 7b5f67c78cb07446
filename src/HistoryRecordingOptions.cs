/*
 * Reads the current user's email history and appointment preferences from
 * Globals.ThisAddIn.addinAPIHelper.Preferences and turns them into enum, bool and date values.
 * Most keys are built by prefixing the upper-cased user id, so each user has separate settings;
 * the two admin keys carry no prefix. Each typed property reads its key through one of the As
 * helpers. These helpers log the key and result, swallow exceptions and fall back to a default
 * when a value is missing or unreadable.
 */
using System;

namespace DalviDor
{
   public class HistoryRecordingOptions
   {
      private const string LOG_SOURCE = "HistoryRecordingOptions";
      private static readonly Logger _log = Globals.ThisAddIn._log;

      /// <summary>
      /// Invalid is -1 so that 0 is the first real option; the readers start from it and return it
      /// when no parse takes place.
      /// </summary>
      public enum HistoryContactsOption
      {
         Invalid = -1,
         From,
         To,
         CC,
         All
      }

      public enum AppointmentEditCreateOption
      {
         Invalid = -1,
         None,
         AutoCreate,
         EditAndCreate
      }

      /// <summary>
      /// In AsHistoryEmailRecordingOption a failed parse gives None, the 0 value; Invalid survives
      /// only when an exception is thrown before parsing.
      /// </summary>
      public enum HistoryEmailRecordingOption
      {
         Invalid = -1,
         None,
         DateTimeSubject,
         DateTimeSubjectMessage,
         EmailAsAttachment
      }

      /// <summary>
      /// The id is upper-cased so keys do not depend on its case: an id of ab12 gives keys such as
      /// AB12_EMAIL/ACTEMAIL/HISTORYOPTION. A null or empty id is logged, and the keys then begin
      /// with the underscore.
      /// </summary>
      private static string currentUserId
      {
         get 
         {
            string id = Globals.ThisAddIn.addinAPIHelper.CurrentUserInfo.Id;

            if (string.IsNullOrEmpty(id) == false)
            {
               return id.ToUpper();
            }

            _log.WriteDebug(LOG_SOURCE, $"currentUserId Accessed while null or empty.");

            return string.Empty;
         }
      }

      /// <summary>
      /// Key strings are rebuilt on every read, so they follow the current user id.
      /// </summary>
      public static string AASENTHISTORYTYPE
      {
         get
         {
            return $"{currentUserId}_EMAIL/ACTEMAIL/HISTORYOPTION";
         }
      }

      public static string AASENTHISTORYISPRIVATE
      {
         get
         {
            return $"{currentUserId}_EMAIL/ACTEMAIL/HISTORYPRIVATE";
         }
      }

      public static string AASENTEXCLUDEMYRECORD
      {
         get
         {
            return $"{currentUserId}_EMAIL/ACTEMAIL/HISTORYSENDEXCLUDEMYRECORD";
         }
      }

      public static string AARCVDHISTORYTYPE
      {
         get
         {
            return $"{currentUserId}_EMAIL/ACTEMAIL/HISTORYINCOMINGOPTION";
         }
      }

      public static string AARCVDHISTORYISPRIVATE
      {
         get
         {
            return $"{currentUserId}_EMAIL/ACTEMAIL/HISTORYRECEIVEPRIVATE";
         }
      }

      public static string AAINITIALSETUPDATE
      {
         get
         {
            return $"{currentUserId}_EMAIL/ACTEMAIL/INITIALOUTLOOKSETUPDATE";
         }
      }

      public static string AAAPPOINTMENTEDITCREATE
      {
         get
         {
            return $"{currentUserId}_EMAIL/ACTEMAIL/APPOINTMENTEDITCREATEOPTION";
         }
      }

      public static string QAHISTORYTYPE
      {
         get
         {
            return $"{currentUserId}_EMAIL/ACTEMAIL/HISTORYATTACHOPTION";
         }
      }

      public static string QAHISTORYISPRIVATE
      {
         get
         {
            return $"{currentUserId}_EMAIL/ACTEMAIL/HISTORYATTACHPRIVATE";
         }
      }

      public static string QACONTACTSTOBEATTACHED
      {
         get
         {
            return $"{currentUserId}_EMAIL/ACTEMAIL/HISTORYATTACHCONTACTTYPE";
         }
      }

      public static string QACREATEMISSINGCONTACTS
      {
         get
         {
            return $"{currentUserId}_EMAIL/ACTEMAIL/HISTORYATTACHCREATECONTACTS";
         }
      }

      public static string QAEXCLUDEMYRECORDFORCONTACTS
      {
         get
         {
            return $"{currentUserId}_EMAIL/ACTEMAIL/HISTORYATTACHADDMYRECORD";
         }
      }

      /// <summary>
      /// Admin keys are fixed strings with no user prefix, so one value applies to every user.
      /// </summary>
      public static string ADMINALLOWATTACHHISTORYUSERS
      {
         get
         {
            return "ALLOW_USER_EMAIL_ATTACHMENTS";
         }
      }
      
      public static string ADMINALLOWEMAILATTACH
      {
         get
         {
            return "ALLOW_EMAIL_ATTACHMENTS";
         }
      }

      public static HistoryEmailRecordingOption AASentHistoryType
      {
         get
         {
            return AsHistoryEmailRecordingOption(AASENTHISTORYTYPE);
         }
      }

      /// <summary>
      /// A missing key returns Invalid; AsEnumOption describes the parsing.
      /// </summary>
      public static AppointmentEditCreateOption AppointmentEditCreateOptions
      {
         get
         {
            return AsEnumOption(AAAPPOINTMENTEDITCREATE, AppointmentEditCreateOption.Invalid, "AsAppointmentEditCreateOption");
         }
      }

      public static bool AASentHistoryIsPrivate
      {
         get
         {
            return AsBool(AASENTHISTORYISPRIVATE);
         }
      }

      public static bool AASentExcludeMyRecord
      {
         get
         {
            return AsBool(AASENTEXCLUDEMYRECORD);
         }
      }

      public static HistoryEmailRecordingOption AARcvdHistoryType
      {
         get
         {
            return AsHistoryEmailRecordingOption(AARCVDHISTORYTYPE);
         }
      }
      
      public static bool AdminAllowAttachUsers
      {
         get
         {
            return AsBool(ADMINALLOWATTACHHISTORYUSERS);
         }
      }

      public static bool AdminAllowEmailAttachments
      {
         get
         {
            return AsBool(ADMINALLOWEMAILATTACH);
         }
      }

      public static bool AARcvdHistoryIsPrivate
      {
         get
         {
            return AsBool(AARCVDHISTORYISPRIVATE);
         }
      }

      /// <summary>
      /// Cache for InitialPrefSetupdate; MaxValue means the date has not been read yet.
      /// </summary>
      private static DateTime _prefsInitialDate = DateTime.MaxValue;
      public static DateTime InitialPrefSetupdate
      {
         get
         {
            return AsHistoryPrefsInitalDate(AAINITIALSETUPDATE);
         }
      }

      public static HistoryEmailRecordingOption QAHistoryType
      {
         get
         {
            return AsHistoryEmailRecordingOption(QAHISTORYTYPE);
         }
      }

      public static bool QAHistoryIsPrivate
      {
         get
         {
            return AsBool(QAHISTORYISPRIVATE);
         }
      }

      public static HistoryContactsOption QAContactsToBeAttached
      {
         get
         {
            return AsHistoryContactsOption(QACONTACTSTOBEATTACHED);
         }
      }

      public static bool QACreateMissingContacts
      {
         get
         {
            return AsBool(QACREATEMISSINGCONTACTS);
         }
      }

      public static bool QAExcludeMyRecordForContacts
      {
         get
         {
            return AsBool(QAEXCLUDEMYRECORDFORCONTACTS);
         }
      }

      /// <summary>
      /// Reads the date once and caches it. A missing key leaves MaxValue, so the next call looks
      /// again. A string that does not parse with the current culture makes TryParse set MinValue,
      /// which then stays cached.
      /// </summary>
      private static DateTime AsHistoryPrefsInitalDate(string optionKey)
      {
         _log.WriteDebug(LOG_SOURCE, $"AsHistoryPrefsInitalDate * {optionKey}");

         try
         {
            if (_prefsInitialDate == DateTime.MaxValue)
            {
               if (Globals.ThisAddIn.addinAPIHelper.Preferences.ContainsKey(AAINITIALSETUPDATE))
               {
                  DateTime.TryParse(Globals.ThisAddIn.addinAPIHelper.Preferences[optionKey].Value.ToString(), out _prefsInitialDate);
               }
            }
         }
         catch (Exception e)
         {
            _log.WriteDebug(LOG_SOURCE, $"AsHistoryPrefsInitalDate * failed {e.Message}");
         }

         return _prefsInitialDate;
      }

      /// <summary>
      /// Starts from the configured ActDefaultRecordHistoryType and replaces it with the user's
      /// preference when the key exists. Parsing ignores case and also accepts numbers: "2" gives
      /// DateTimeSubjectMessage.
      /// </summary>
      private static HistoryEmailRecordingOption AsHistoryEmailRecordingOption(string optionKey)
      {
         _log.WriteDebug(LOG_SOURCE, $"AsHistoryEmailRecordingOption * {optionKey}");

         HistoryEmailRecordingOption option = HistoryEmailRecordingOption.Invalid;

         try
         {
            string optionValue = AddinAPIHelper.apiConfiguration.ActDefaultRecordHistoryType;

            if (Globals.ThisAddIn.addinAPIHelper.Preferences.ContainsKey(optionKey))
            {
               optionValue = Globals.ThisAddIn.addinAPIHelper.Preferences[optionKey].Value.ToString();
            }

            Enum.TryParse<HistoryEmailRecordingOption>(optionValue, true, out option);

            _log.WriteDebug(LOG_SOURCE, $"AsHistoryEmailRecordingOption * result {option.ToString()}");
         }
         catch (Exception e)
         {
            _log.WriteDebug(LOG_SOURCE, $"AsHistoryEmailRecordingOption * failed {e.Message}");
         }

         return option;
      }

      private static HistoryContactsOption AsHistoryContactsOption(string optionKey)
      {
         return AsEnumOption(optionKey, HistoryContactsOption.Invalid, "AsHistoryContactsOption");
      }

      /// <summary>
      /// Reads an enum option; method names the reader in the log.
      /// </summary>
      private static TOption AsEnumOption<TOption>(string optionKey, TOption option, string method) where TOption : struct
      {
         // The option argument is both the fallback and the out target of TryParse. Numeric text
         // also parses, so "3" read as a HistoryContactsOption gives All.
         _log.WriteDebug(LOG_SOURCE, $"{method} * {optionKey}");

         try
         {
            if (Globals.ThisAddIn.addinAPIHelper.Preferences.ContainsKey(optionKey))
            {
               // Parsing ignores case. A value that does not parse resets option to the enum's 0
               // value (From, None); a missing key leaves Invalid.
               Enum.TryParse<TOption>(Globals.ThisAddIn.addinAPIHelper.Preferences[optionKey].Value.ToString(), true, out option);
            }

            _log.WriteDebug(LOG_SOURCE, $"{method} * result {option.ToString()}");
         }
         catch (Exception e)
         {
            _log.WriteDebug(LOG_SOURCE, $"{method} * failed {e.Message}");
         }

         return option;
      }

      /// <summary>
      /// Only text that upper-cases to TRUE counts: True and true give true, while 1, yes or a
      /// missing key give false, as does any exception.
      /// </summary>
      private static bool AsBool(string optionKey)
      {
         _log.WriteDebug(LOG_SOURCE, $"AsBool * {optionKey}");

         bool value = false;

         try
         {
            if (Globals.ThisAddIn.addinAPIHelper.Preferences.ContainsKey(optionKey))
            {
               value = Globals.ThisAddIn.addinAPIHelper.Preferences[optionKey].Value.ToString().ToUpper() == "TRUE";
            }

            _log.WriteDebug(LOG_SOURCE, $"AsBool * result { value.ToString().ToUpper()}");
         }
         catch (Exception e)
         {
            _log.WriteDebug(LOG_SOURCE, $"AsBool * failed {e.Message}");
         }

         return value;
      }
   }
}
