// Stands in for the IManager server: its accounts, academies, children, pictures and tokens, kept in memory
// (starting from seed.json), and the rules each request packet is answered by.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CommonData;
using CommonData.Data;
using CommonData.Packet;
using Newtonsoft.Json;

namespace IManager.Server
{
    public class AcademyRecord : Academy
    {
        public ClassInfo Class;
        public string CarNumber, DriverName, DriverPhone;
    }

    public class AccountRecord
    {
        public int UserUid;
        public string Email, Password, Phone, Pin;   // Password as typed
        public AccountType AccountType;
        public int AcademyUid = -1;
        public string MotherName, MotherPhone, FatherName, FatherPhone;
        public string Token;
        public int TokenType;
    }

    public class ChildRecord
    {
        public int ChildUid, ParentUid, AcademyUid;   // a child belongs to the academy it was registered in
        public string Name, PictureUri;
        public DateTime Birth;
        public ChildCheckState State;
        public DateTime StateDate;   // State holds for this day only
    }

    public class ServerState
    {
        public List<AcademyRecord> Academies = new List<AcademyRecord>();
        public List<AccountRecord> Accounts = new List<AccountRecord>();
        public List<ChildRecord> Children = new List<ChildRecord>();
        public string Terms, PersonalInformation;

        readonly Dictionary<string, byte[]> Pictures = new Dictionary<string, byte[]>();
        int Port;

        public static ServerState Load(string seedPath, int port)
        {
            var state = JsonConvert.DeserializeObject<ServerState>(File.ReadAllText(seedPath));
            state.Port = port;
            return state;
        }

        public byte[] Picture(string name)
        {
            lock (this)
                return Pictures.TryGetValue(name, out byte[] bytes) ? bytes : null;
        }

        AccountRecord User(int uid) => Accounts.FirstOrDefault(a => a.UserUid == uid);
        AccountRecord ByEmail(string email) => Accounts.FirstOrDefault(a => string.Equals(a.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));
        AcademyRecord AcademyOf(int uid) => Academies.FirstOrDefault(a => a.AcademyUid == uid);
        static Academy Plain(AcademyRecord a) => new Academy { AcademyUid = a.AcademyUid, Name = a.Name, OwnerName = a.OwnerName, Phone = a.Phone };

        static byte[] Bytes(string base64)
        {
            try { return string.IsNullOrEmpty(base64) ? null : Convert.FromBase64String(base64); }
            catch (FormatException) { return null; }
        }

        static string Typed(string base64Password) => Bytes(base64Password) is byte[] b ? Encoding.UTF8.GetString(b) : null;

        /// <summary>The caller's account, or the error it gets: unknown uid, or not of the account type asked for.</summary>
        ErrorType Caller(int uid, AccountType? only, out AccountRecord user)
        {
            user = User(uid);
            if (user == null) return ErrorType.InvalidUserUid;
            if (only == AccountType.NORMAL && user.AccountType != AccountType.NORMAL) return ErrorType.CanUseOnlyParent;
            if (only == AccountType.TEACHER && user.AccountType != AccountType.TEACHER) return ErrorType.CanUseOnlyTeacher;
            return ErrorType.OK;
        }

        public object Login(PAS_LOGIN_REQ req)
        {
            AccountRecord user = ByEmail(req.Email);
            if (user == null) return new PAS_LOGIN_ACK { Result = ErrorType.WrongID };
            if (Typed(req.Password) != user.Password) return new PAS_LOGIN_ACK { Result = ErrorType.WrongPassword };
            return new PAS_LOGIN_ACK { UserUid = user.UserUid, AccountType = user.AccountType, AcademyUid = user.AcademyUid };
        }

        public object CreateAccount(PAS_CREATE_ACCOUNT_REQ req)
        {
            var check = (PAS_CHECK_EMAIL_ACK)CheckEmail(new PAS_CHECK_EMAIL_REQ { Email = req.Email });
            if (check.Result != ErrorType.OK) return new PAS_CREATE_ACCOUNT_ACK { Result = check.Result };
            Accounts.Add(new AccountRecord
            {
                UserUid = Accounts.Max(a => a.UserUid) + 1,
                Email = req.Email.Trim(),
                Password = Typed(req.Password) ?? req.Password,
                Phone = req.Phone,
                Pin = req.Pin,
                AccountType = req.AccountType,
            });
            return new PAS_CREATE_ACCOUNT_ACK();
        }

        public object CheckEmail(PAS_CHECK_EMAIL_REQ req)
        {
            if (string.IsNullOrWhiteSpace(req.Email) || !req.Email.Contains('@')) return new PAS_CHECK_EMAIL_ACK { Result = ErrorType.EmailAccountOnly };
            return new PAS_CHECK_EMAIL_ACK { Result = ByEmail(req.Email) == null ? ErrorType.OK : ErrorType.AlreadyExistsID };
        }

        public object GetAgreement(PAS_GET_AGREEMENT_REQ req) =>
            new PAS_GET_AGREEMENT_ACK { Terms = Terms, PersonalInformation = PersonalInformation };

        public object SearchAcademy(PAS_SEARCH_ACADEMY_REQ req)
        {
            var ack = new PAS_SEARCH_ACADEMY_ACK { Result = Caller(req.UserUid, null, out _) };
            if (ack.Result == ErrorType.OK)
                ack.ListAcademy = Academies.Where(a => a.Name.Contains((req.Name ?? "").Trim())).Select(Plain).ToList();
            return ack;
        }

        public object UpdateParentAcademy(PAS_UPDATE_PARENT_ACADMEY_REQ req)
        {
            ErrorType result = Caller(req.UserUid, AccountType.NORMAL, out AccountRecord user);
            if (result == ErrorType.OK && AcademyOf(req.AcademyUid) == null) result = ErrorType.WrongAcademy;
            if (result == ErrorType.OK) user.AcademyUid = req.AcademyUid;
            return new PAS_UPDATE_PARENT_ACADMEY_ACK { Result = result };
        }

        public object UpdateParentInfo(PAS_UPDATE_PARENT_INFO_REQ req)
        {
            ErrorType result = Caller(req.UserUid, AccountType.NORMAL, out AccountRecord user);
            if (result == ErrorType.OK)
                (user.MotherName, user.MotherPhone, user.FatherName, user.FatherPhone) = (req.MotherName, req.MotherPhone, req.FatherName, req.FatherPhone);
            return new PAS_UPDATE_PARENT_INFO_ACK { Result = result };
        }

        public object UpdateChild(PAS_UPDATE_CHILD_REQ req)
        {
            ErrorType result = Caller(req.UserUid, AccountType.NORMAL, out AccountRecord user);
            if (result != ErrorType.OK) return new PAS_UPDATE_CHILD_ACK { Result = result, ChildUid = req.ChildUid };

            ChildRecord child = req.ChildUid == -1 ? null : Children.FirstOrDefault(c => c.ChildUid == req.ChildUid && c.ParentUid == user.UserUid);
            if (req.ChildUid != -1 && child == null) return new PAS_UPDATE_CHILD_ACK { Result = ErrorType.InvalidChildUid, ChildUid = req.ChildUid };

            string pictureUri = child?.PictureUri;
            if (req.IsPicture)
            {
                if (req.PictureType == PictureType.Uri && !string.IsNullOrEmpty(req.Picture))
                    pictureUri = req.Picture;
                else if (req.PictureType == PictureType.Binary && Bytes(req.Picture) is byte[] bytes)
                {
                    string name = $"{Pictures.Count + 1}.{(string.IsNullOrEmpty(req.PictureSuffix) ? "jpg" : req.PictureSuffix.TrimStart('.'))}";
                    Pictures[name] = bytes;
                    pictureUri = $"http://127.0.0.1:{Port}/picture/{name}";
                }
                else
                    return new PAS_UPDATE_CHILD_ACK { Result = ErrorType.UnknownPictureType, ChildUid = req.ChildUid };
            }

            if (child == null)
            {
                child = new ChildRecord { ChildUid = Children.Select(c => c.ChildUid).DefaultIfEmpty(0).Max() + 1, ParentUid = user.UserUid, AcademyUid = user.AcademyUid };
                Children.Add(child);
            }
            child.Name = string.IsNullOrEmpty(req.Name) ? child.Name : req.Name;
            child.Birth = req.Birth == default ? child.Birth : req.Birth;
            child.PictureUri = pictureUri;
            return new PAS_UPDATE_CHILD_ACK { ChildUid = child.ChildUid, PictureUri = child.PictureUri };
        }

        Child Filled(ChildRecord c)
        {
            AccountRecord parent = User(c.ParentUid);
            AcademyRecord academy = AcademyOf(c.AcademyUid);
            return new Child
            {
                ChildUid = c.ChildUid,
                Name = c.Name,
                Birth = c.Birth,
                PictureUri = c.PictureUri,
                TodayState = c.StateDate == DateTime.Today ? c.State : ChildCheckState.Unknown,
                Academy = academy == null ? null : Plain(academy),
                ClassInfo = academy?.Class,
                MotherName = parent.MotherName,
                MotherPhone = parent.MotherPhone,
                FatherName = parent.FatherName,
                FatherPhone = parent.FatherPhone,
                CarNumber = academy?.CarNumber,
                DriverName = academy?.DriverName,
                DriverPhone = academy?.DriverPhone,
            };
        }

        public object GetUserChild(PAS_GET_USER_CHILD_REQ req)
        {
            var ack = new PAS_GET_USER_CHILD_ACK { Result = Caller(req.UserUid, AccountType.NORMAL, out _) };
            if (ack.Result == ErrorType.OK)
                ack.ListChild = Children.Where(c => c.ParentUid == req.UserUid).Select(Filled).ToList();
            return ack;
        }

        /// <summary>The children of an academy's class (one class an academy).</summary>
        IEnumerable<ChildRecord> ClassOf(int academyUid) => Children.Where(c => c.AcademyUid == academyUid);

        public object GetClassChild(PAS_GET_CLASS_CHILD_REQ req)
        {
            var ack = new PAS_GET_CLASS_CHILD_ACK { Result = Caller(req.UserUid, AccountType.TEACHER, out AccountRecord user) };
            if (ack.Result == ErrorType.OK && AcademyOf(req.AcademyUid) == null) ack.Result = ErrorType.WrongAcademy;
            else if (ack.Result == ErrorType.OK && req.AcademyUid != user.AcademyUid) ack.Result = ErrorType.NoPermission;
            if (ack.Result == ErrorType.OK)
                ack.ListChild = ClassOf(req.AcademyUid).OrderBy(c => c.Name).Select(Filled).ToList();
            return ack;
        }

        /// <summary>A parent marks own children going (AttendanceWait) or absent (MissWait); a teacher marks the class Attendance or Miss.</summary>
        public object UpdateChildCheck(PAS_UPDATE_CHILD_CHECK_REQ req)
        {
            ErrorType result = Caller(req.UserUid, null, out AccountRecord user);
            var checks = req.ListChildCheck ?? new List<ChildCheck>();
            bool teacher = user?.AccountType == AccountType.TEACHER;
            var allowed = teacher ? new[] { ChildCheckState.Attendance, ChildCheckState.Miss } : new[] { ChildCheckState.AttendanceWait, ChildCheckState.MissWait };
            foreach (ChildCheck check in checks)
            {
                if (result != ErrorType.OK) break;
                ChildRecord child = Children.FirstOrDefault(c => c.ChildUid == check.ChildUid);
                if (child == null) result = ErrorType.InvalidChildUid;
                else if (!allowed.Contains(check.ChildCheckState)) result = ErrorType.NoPermission;
                else if (teacher ? child.AcademyUid != user.AcademyUid : child.ParentUid != user.UserUid) result = ErrorType.NoPermission;
            }
            if (result == ErrorType.OK)
                foreach (ChildCheck check in checks)
                {
                    ChildRecord child = Children.First(c => c.ChildUid == check.ChildUid);
                    (child.State, child.StateDate) = (check.ChildCheckState, DateTime.Today);
                }
            return new PAS_UPDATE_CHILD_CHECK_ACK { Result = result };
        }

        public object SendToken(PAS_SEND_TOKEN_REQ req)
        {
            ErrorType result = Caller(req.UserUid, null, out AccountRecord user);
            if (result == ErrorType.OK) (user.Token, user.TokenType) = (req.Token, req.TokenType);
            return new PAS_SEND_TOKEN_ACK { Result = result };
        }
    }
}
