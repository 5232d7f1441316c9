/*
 * Sends each server request as JSON over one shared HttpClient and returns the parsed reply. Each
 * public method builds a REQ object and passes it, with its enum name, to Post. Where the request
 * has a UserUid, the method fills it from UserData.UserUID at call time, so that field must be set
 * before these calls. Post sends to Server/ON_{name}.aspx, blocks for the answer, unpacks the body
 * with GZipManager.UnZip and deserializes it into the ACK type. Any failure gives null, so callers
 * check for null before reading Result.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using CommonData;
using CommonData.Data;
using CommonData.Packet;
using CommonData.Utill.Enum;
using IManager_Native.Data;
using IManager_Native.Utill;
using Newtonsoft.Json;

namespace IManager_Native.Manager
{
    /// <summary>
    /// 서버 요청: REQ 를 JSON 으로 ON_{REQ 이름}.aspx 에 보내고, 답(gzip+base64)을 ACK 로 읽습니다.
    /// 동기 호출이라 부르는 쪽이 Task.Run 으로 감쌉니다. 서버에 닿지 못하면 null.
    /// </summary>
    public static class PacketManager
    {
        const string DefaultServer = "https://server.example:10109";
        /// <summary>
        /// One client is reused for every call; a request running past 30 seconds throws inside
        /// Post and so returns null.
        /// </summary>
        static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public static string Server
        {
            get
            {
                string server = Environment.GetEnvironmentVariable("IMANAGER_SERVER");
                return string.IsNullOrEmpty(server) ? DefaultServer : server.TrimEnd('/');
            }
        }

        public static PAS_LOGIN_ACK Login(string id, string base64Password) =>
            Post<PAS_LOGIN_ACK>(ReqPacketList.PAS_LOGIN_REQ, new PAS_LOGIN_REQ { Email = id, Password = base64Password });

        public static PAS_CREATE_ACCOUNT_ACK Join(string email, string base64Password, string phone, string pin, AccountType accountType = AccountType.NORMAL) =>
            Post<PAS_CREATE_ACCOUNT_ACK>(ReqPacketList.PAS_CREATE_ACCOUNT_REQ,
                new PAS_CREATE_ACCOUNT_REQ { Email = email, Password = base64Password, Phone = phone, Pin = pin, AccountType = accountType });

        public static PAS_CHECK_EMAIL_ACK CheckID(string email) =>
            Post<PAS_CHECK_EMAIL_ACK>(ReqPacketList.PAS_CHECK_EMAIL_REQ, new PAS_CHECK_EMAIL_REQ { Email = email });

        public static PAS_GET_AGREEMENT_ACK GetAgreement() =>
            Post<PAS_GET_AGREEMENT_ACK>(ReqPacketList.PAS_GET_AGREEMENT_REQ, new PAS_GET_AGREEMENT_REQ());

        public static PAS_SEARCH_ACADEMY_ACK SearchAcademy(string name) =>
            Post<PAS_SEARCH_ACADEMY_ACK>(ReqPacketList.PAS_SEARCH_ACADEMY_REQ,
                new PAS_SEARCH_ACADEMY_REQ { UserUid = UserData.UserUID, Name = name });

        /// <summary>
        /// A null academy sends AcademyUid -1.
        /// </summary>
        public static PAS_UPDATE_PARENT_ACADMEY_ACK UpdateSchool(Academy academy) =>
            Post<PAS_UPDATE_PARENT_ACADMEY_ACK>(ReqPacketList.PAS_UPDATE_PARENT_ACADMEY_REQ,
                new PAS_UPDATE_PARENT_ACADMEY_REQ { UserUid = UserData.UserUID, AcademyUid = academy?.AcademyUid ?? -1 });

        public static PAS_UPDATE_PARENT_INFO_ACK UpdateParentInfo(string momName, string momPhone, string fatherName, string fatherPhone) =>
            Post<PAS_UPDATE_PARENT_INFO_ACK>(ReqPacketList.PAS_UPDATE_PARENT_INFO_REQ, new PAS_UPDATE_PARENT_INFO_REQ
            {
                UserUid = UserData.UserUID,
                MotherName = momName,
                MotherPhone = momPhone,
                FatherName = fatherName,
                FatherPhone = fatherPhone,
            });

        public static PAS_UPDATE_CHILD_ACK UpdateChildInfo(int childUid, string name, DateTime birth, bool isPicture,
            PictureType pictureType, string picture, string pictureSuffix, string memo) =>
            Post<PAS_UPDATE_CHILD_ACK>(ReqPacketList.PAS_UPDATE_CHILD_REQ, new PAS_UPDATE_CHILD_REQ
            {
                UserUid = UserData.UserUID,
                ChildUid = childUid,
                Name = name,
                Birth = birth,
                IsPicture = isPicture,
                PictureType = pictureType,
                Picture = picture,
                PictureSuffix = pictureSuffix,
                Memo = memo,
            });

        public static PAS_GET_USER_CHILD_ACK ParentChildInfo() =>
            Post<PAS_GET_USER_CHILD_ACK>(ReqPacketList.PAS_GET_USER_CHILD_REQ, new PAS_GET_USER_CHILD_REQ { UserUid = UserData.UserUID });

        public static PAS_GET_CLASS_CHILD_ACK TeacherClassInfo(int academyUid) =>
            Post<PAS_GET_CLASS_CHILD_ACK>(ReqPacketList.PAS_GET_CLASS_CHILD_REQ,
                new PAS_GET_CLASS_CHILD_REQ { UserUid = UserData.UserUID, AcademyUid = academyUid });

        public static PAS_UPDATE_CHILD_CHECK_ACK UpdateChildState(int childUid, ChildCheckState state) =>
            UpdateChildState(new List<ChildCheck> { new ChildCheck { ChildUid = childUid, ChildCheckState = state } });

        public static PAS_UPDATE_CHILD_CHECK_ACK UpdateChildState(List<ChildCheck> listChildCheck) =>
            Post<PAS_UPDATE_CHILD_CHECK_ACK>(ReqPacketList.PAS_UPDATE_CHILD_CHECK_REQ,
                new PAS_UPDATE_CHILD_CHECK_REQ { UserUid = UserData.UserUID, ListChildCheck = listChildCheck });

        /// <summary>
        /// The token is read from CommonStaticData.FireBaseToken at call time; if it was never set,
        /// it is serialized as JSON null.
        /// </summary>
        public static PAS_SEND_TOKEN_ACK SendToken(int tokenType) =>
            Post<PAS_SEND_TOKEN_ACK>(ReqPacketList.PAS_SEND_TOKEN_REQ,
                new PAS_SEND_TOKEN_REQ { UserUid = UserData.UserUID, Token = CommonStaticData.FireBaseToken, TokenType = tokenType });

        static T Post<T>(ReqPacketList name, object req) where T : class
        {
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(req), Encoding.UTF8, "application/json");
                // For PAS_LOGIN_REQ the address is {Server}/ON_PAS_LOGIN_REQ.aspx. GetResult
                // blocks the calling thread until the reply arrives or the 30-second timeout ends.
                using (HttpResponseMessage response = Client.PostAsync($"{Server}/ON_{name}.aspx", content).GetAwaiter().GetResult())
                {
                    // A non-2xx status throws here and ends as null; the error body is never read.
                    response.EnsureSuccessStatusCode();
                    string body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    // The body must be base64 text of gzip-compressed UTF-8 JSON; a plain JSON
                    // body fails in the base64 decoding and yields null, and a JSON "null" body
                    // also deserializes to null.
                    return JsonConvert.DeserializeObject<T>(GZipManager.UnZip(body));
                }
            }
            catch (Exception)
            {
                // Network, HTTP, decoding and JSON errors all come out as the same null.
                return null;
            }
        }
    }
}
