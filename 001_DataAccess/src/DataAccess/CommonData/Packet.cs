/*
 * Declares the contracts for talking to the server: an enum with one name per request, a REQ class
 * that is serialized to JSON for each request, the matching ACK class that the reply is parsed
 * into, and the PSA_MESSAGE_NOT push payload. PacketManager pairs each REQ with the enum member of
 * the same name and posts it to ON_{member}.aspx, so the member's name, not its number, picks the
 * server page. The fields are public, and Json.NET reads and writes them by name, so renaming a
 * field changes its JSON key.
 */
using System;
using System.Collections.Generic;
using CommonData.Data;

namespace CommonData.Utill.Enum
{
    /// <summary>
    /// 서버 요청 이름, 주소는 ON_{이름}.aspx
    /// </summary>
    public enum ReqPacketList
    {
        /// <summary>
        /// Members are formatted by name into the address, so renaming or respelling a member sends
        /// its request to a different page, while reordering members changes nothing that
        /// PacketManager sends.
        /// </summary>
        PAS_LOGIN_REQ,
        PAS_CREATE_ACCOUNT_REQ,
        PAS_CHECK_EMAIL_REQ,
        PAS_GET_AGREEMENT_REQ,
        PAS_SEARCH_ACADEMY_REQ,
        PAS_UPDATE_PARENT_ACADMEY_REQ,
        PAS_UPDATE_PARENT_INFO_REQ,
        PAS_UPDATE_CHILD_REQ,
        PAS_GET_USER_CHILD_REQ,
        PAS_GET_CLASS_CHILD_REQ,
        PAS_UPDATE_CHILD_CHECK_REQ,
        PAS_SEND_TOKEN_REQ,
        PSA_MESSAGE_NOT,
    }
}

namespace CommonData.Packet
{
    public class PAS_LOGIN_REQ
    {
        public string Email;
        public string Password;
    }

    public class PAS_LOGIN_ACK
    {
        public ErrorType Result;
        public int UserUid;
        public AccountType AccountType;
        /// <summary>
        /// Json.NET keeps field initializers when the reply has no matching key, so a login reply
        /// without AcademyUid reads as -1 rather than 0.
        /// </summary>
        public int AcademyUid = -1;
    }

    public class PAS_CREATE_ACCOUNT_REQ
    {
        public string Email;
        public string Password;
        public string Phone;
        public string Pin;
        public AccountType AccountType;
    }

    public class PAS_CREATE_ACCOUNT_ACK
    {
        public ErrorType Result;
    }

    public class PAS_CHECK_EMAIL_REQ
    {
        public string Email;
    }

    public class PAS_CHECK_EMAIL_ACK
    {
        public ErrorType Result;
    }

    public class PAS_GET_AGREEMENT_REQ
    {
    }

    public class PAS_GET_AGREEMENT_ACK
    {
        public ErrorType Result;
        public string Terms;
        public string PersonalInformation;
    }

    public class PAS_SEARCH_ACADEMY_REQ
    {
        public int UserUid;
        public string Name;
    }

    public class PAS_SEARCH_ACADEMY_ACK
    {
        public ErrorType Result;
        /// <summary>
        /// Starts as an empty list, so a reply that omits the key still gives a list to loop over;
        /// the other list fields work the same way.
        /// </summary>
        public List<Academy> ListAcademy = new List<Academy>();
    }

    public class PAS_UPDATE_PARENT_ACADMEY_REQ
    {
        public int UserUid;
        public int AcademyUid;
    }

    public class PAS_UPDATE_PARENT_ACADMEY_ACK
    {
        public ErrorType Result;
    }

    public class PAS_UPDATE_PARENT_INFO_REQ
    {
        public int UserUid;
        public string MotherName;
        public string MotherPhone;
        public string FatherName;
        public string FatherPhone;
    }

    public class PAS_UPDATE_PARENT_INFO_ACK
    {
        public ErrorType Result;
    }

    public class PAS_UPDATE_CHILD_REQ
    {
        public int UserUid;
        public int ChildUid;        // -1 이면 새 아이
        public string Name;
        public DateTime Birth;
        public bool IsPicture;
        public PictureType PictureType;
        public string Picture;      // PictureType.Binary 면 base64
        public string PictureSuffix;
        public string Memo;
    }

    public class PAS_UPDATE_CHILD_ACK
    {
        public ErrorType Result;
        public int ChildUid;
        public string PictureUri;
    }

    public class PAS_GET_USER_CHILD_REQ
    {
        public int UserUid;
    }

    public class PAS_GET_USER_CHILD_ACK
    {
        public ErrorType Result;
        public List<Child> ListChild = new List<Child>();
    }

    public class PAS_GET_CLASS_CHILD_REQ
    {
        public int UserUid;
        public int AcademyUid;
    }

    public class PAS_GET_CLASS_CHILD_ACK
    {
        public ErrorType Result;
        public List<Child> ListChild = new List<Child>();
    }

    public class PAS_UPDATE_CHILD_CHECK_REQ
    {
        public int UserUid;
        /// <summary>
        /// PacketManager's single-child UpdateChildState wraps one check in a one-item list, so a
        /// single change and a batch are sent the same way.
        /// </summary>
        public List<ChildCheck> ListChildCheck = new List<ChildCheck>();
    }

    public class PAS_UPDATE_CHILD_CHECK_ACK
    {
        public ErrorType Result;
    }

    public class PAS_SEND_TOKEN_REQ
    {
        public int UserUid;
        public string Token;
        public int TokenType;       // 1 학부모, 0 선생님
    }

    public class PAS_SEND_TOKEN_ACK
    {
        public ErrorType Result;
    }

    /// <summary>
    /// 서버가 보내는 푸시 메시지
    /// </summary>
    public class PSA_MESSAGE_NOT
    {
        public string Title;
        public string Body;
        public bool UseImage;
        public string ImageUri;
    }
}
