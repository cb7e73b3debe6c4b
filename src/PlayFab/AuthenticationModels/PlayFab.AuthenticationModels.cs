/*
 * Serializable request and response shapes for getting an entity token; the response carries the
 * entity key, the token string and an optional expiry.
 */
using System;
using PlayFab.SharedModels;

namespace PlayFab.AuthenticationModels
{
    [Serializable]
    public class EntityKey
    {
        public string Id;
        public string Type;
    }

    [Serializable]
    public class GetEntityTokenRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
    }

    [Serializable]
    public class GetEntityTokenResponse : PlayFabResultCommon
    {
        public EntityKey Entity;
        public string EntityToken;
        public DateTime? TokenExpiration;
    }
}
