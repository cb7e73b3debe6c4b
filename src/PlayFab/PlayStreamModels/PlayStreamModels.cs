/*
 * Plain serializable data holders in a PlayStream models namespace, with public fields and no
 * behavior: flags for API settings, a location, a name and id pair, and the parent links in an
 * event's history. System.Serializable lets Unity and other serializers copy their public fields.
 */
namespace PlayFab.PlayStreamModels {
    [System.Serializable]
    public class APISettings {
        public bool AllowClientToAddVirtualCurrency;

        public bool AllowClientToPostPlayerStatistics;

        public bool AllowClientToStartGames;

        public bool AllowClientToSubtractVirtualCurrency;

        public bool AllowNonUniquePlayerDisplayNames;

        public bool AllowServerToDeleteUsers;

        public bool DisableAPIAccess;

        /// <summary>
        /// Nullable, so a missing value stays distinct from a length of zero.
        /// </summary>
        public int? DisplayNameRandomSuffixLength;

        public bool EnableClientIPAddressObfuscation;

        public bool RequireCustomDataJSONFormat;

        public bool UseExternalGameServerProvider;

        public bool UseSandboxPayments;
    }

    [System.Serializable]
    public class EventLocation {
        public string City;

        /// <summary>
        /// The nullable enums and coordinates let a location leave out any part that is unknown;
        /// each field shares its type's name, which C# resolves from context.
        /// </summary>
        public ContinentCode? ContinentCode;

        public CountryCode? CountryCode;

        public double? Latitude;

        public double? Longitude;
    }

    [System.Serializable]
    public class NameId {
        public string Id;

        public string Name;
    }

    [System.Serializable]
    public class PlayStreamEventHistory {
        /// <summary>
        /// These string fields default to null, so an event with no parent leaves both ids null
        /// unless a serializer fills them.
        /// </summary>
        public string ParentEventId;

        public string ParentTriggerId;

        public bool TriggeredEvents;
    }
}
