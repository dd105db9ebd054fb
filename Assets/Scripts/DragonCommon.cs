/*
 * Defines the form keys, the request type codes and the message classes passed between client and
 * server. Up_ classes are filled by the client and serialized into the request, while Down_
 * classes are filled from the reply text. Each message writes its fields in SetFields and reads
 * them back by the same names in GetFields, so the name strings must match on both sides. The
 * request type travels as its integer value, so the order of enum members is part of the protocol.
 */
namespace Norvitia
{
    /* This class defines the keys and structs used to pass information around between
     * server and client. */
    public class DragonCommon
    {
        /// <summary>
        /// These are the WWWForm field names that DragonConnection.SendRequest posts, so the server
        /// must read the same names.
        /// </summary>
        public const string KeyNameReqType = "ReqType";
        public const string KeyNameReqData = "ReqData";
        public const string KeyNameGid = "Gid";
        public const string KeyNameId = "ReqId";
        public const string KeyNameDid2 = "Did2";

        /// <summary>
        /// Members take implicit values None=0, RegisterNewUser=1, GetScore=2, UploadScore=3,
        /// GetIds=4, UploadScore2=5, and the number is what gets sent. Inserting or reordering
        /// members changes the codes the server sees.
        /// </summary>
        public enum RequestType
        {
            None,
            RegisterNewUser,
            GetScore,
            UploadScore,
            GetIds,

            UploadScore2,
        }

        /// <summary>
        /// None, and any integer cast to this enum that has no listed member, falls to default and
        /// returns false.
        /// </summary>
        public static bool IsValidRequestType(RequestType type)
        {
            switch(type)
            {
                case RequestType.RegisterNewUser:
                case RequestType.GetScore:
                case RequestType.UploadScore:
                case RequestType.GetIds:
                case RequestType.UploadScore2:
                    return true;
                    
                default:
                return false;
            }
        }

        /// <summary>
        /// DragonConnection fills score with the player's stars count. With uid "abc" and score 3
        /// this serializes to "uid:: abc; score:: 3".
        /// </summary>
        public class Up_RegisterNewUser : kSerializable
        {
            public string uid = null;
            public int score = 0;
            protected override void GetFields()
            {
                uid = GetString("uid");
                score = GetInt("score");
            }
            protected override void SetFields()
            {
                SetString("uid", uid);
                SetInt("score", score);
            }
        }

        /// <summary>
        /// Filled from the registration reply. GetInt returns 0 for a field name absent from the
        /// reply, so a missing did or did2 reads as 0 rather than failing.
        /// </summary>
        public class Down_RegisterNewUser : kSerializable
        {
            public int code = 0;
            public int did2 = 0;
            public int did = 0;
            public int score = 0;
            protected override void GetFields()
            {
                code = GetInt("code");
                did2 = GetInt("did2");
                did = GetInt("did");
                score = GetInt("score");
            }
            protected override void SetFields()
            {
                SetInt("code", code);
                SetInt("did2", did2);
                SetInt("did", did);
                SetInt("score", score);
            }
        }

        /// <summary>
        /// DragonConnection sends an array of these, so each entry becomes one line of the payload,
        /// separated from the next by ";; ".
        /// </summary>
        public class Up_GetIds : kSerializable
        {
            public string uid = null;
            public int id = 0;
            protected override void GetFields()
            {
                uid = GetString("uid");
                id = GetInt("id");
            }
            protected override void SetFields()
            {
                SetString("uid", uid);
                SetInt("id", id);
            }
        }

        /// <summary>
        /// The reply to a GetIds request. Each entry is read from one line of the reply, so the
        /// caller needs one pre-created instance per line.
        /// </summary>
        public class Down_GetIds : kSerializable
        {
            public int id = 0;
            public int score = 0;
            public string uid = null;
            protected override void GetFields()
            {
                id = GetInt("id");
                score = GetInt("score");
                uid = GetString("uid");
            }
            protected override void SetFields()
            {
                SetInt("id", id);
                SetInt("score", score);
                SetString("uid", uid);
            }
        }

        /// <summary>
        /// Carries only id and score. Unlike Up_UploadScore2, it has no friends count.
        /// </summary>
        public class Up_UploadScore : kSerializable
        {
            public int id = 0;
            public int score = 0;
            protected override void GetFields()
            {
                id = GetInt("id");
                score = GetInt("score");
            }
            protected override void SetFields()
            {
                SetInt("id", id);
                SetInt("score", score);
            }
        }

        public class Down_UploadScore : kSerializable
        {
            public int code = 0;
            protected override void GetFields()
            {
                code = GetInt("code");
            }
            protected override void SetFields()
            {
                SetInt("code", code);
            }
        }

        /// <summary>
        /// DragonConnection sets friends to -1 when no friend list is loaded. This keeps the case
        /// of no data apart from a list of zero friends.
        /// </summary>
        public class Up_UploadScore2 : kSerializable
        {
            public int id = 0;
            public int score = 0;
            public int friends = 0;
            protected override void GetFields()
            {
                id = GetInt("id");
                score = GetInt("score");
                friends = GetInt("friends");
            }
            protected override void SetFields()
            {
                SetInt("id", id);
                SetInt("score", score);
                SetInt("friends", friends);
            }
        }

        public class Down_UploadScore2 : kSerializable
        {
            public int code = 0;
            protected override void GetFields()
            {
                code = GetInt("code");
            }
            protected override void SetFields()
            {
                SetInt("code", code);
            }
        }

        /// <summary>
        /// The id here is a single string, and DragonConnection.RequestGetScore passes its ids
        /// argument straight into it.
        /// </summary>
        public class Up_GetScore : kSerializable
        {
            public string id = null;
            protected override void GetFields()
            {
                id = GetString("id");
            }
            protected override void SetFields()
            {
                SetString("id", id);
            }
        }

        public class Down_GetScore : kSerializable
        {
            public int code = 0;
            /// <summary>
            /// Score is read as text rather than parsed as an int. A value containing ';' is
            /// rejoined by the deserializer, so it comes back whole.
            /// </summary>
            public string score = null;
            protected override void GetFields()
            {
                code = GetInt("code");
                score = GetString("score");
            }
            protected override void SetFields()
            {
                SetInt("code", code);
                SetString("score", score);
            }
        }
    }
}
