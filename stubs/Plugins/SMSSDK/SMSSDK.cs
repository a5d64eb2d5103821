// Stand-in for SMSSDK (cn.SMSSDK.Unity verification-code service): the code "sent" is printed on the console, the user's phone.
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Host;

namespace cn.SMSSDK.Unity
{
    public class SMSSDK : MonoBehaviour
    {
        SMSSDKHandler handler;
        readonly Dictionary<string, string> codes = new Dictionary<string, string>();
        static readonly System.Random random = new System.Random();

        public void setHandler(SMSSDKHandler handler) => this.handler = handler;

        public void getCode(CodeType type, string phoneNumber, string zone)
        {
            string phone = (phoneNumber ?? "").Trim();
            if (!ValidPhone(phone, zone)) { Answer(ActionType.GetCode, false, Error(603, "invalid phone number")); return; }
            string code = random.Next(0, 10000).ToString("D4");
            codes[zone + " " + phone] = code;
            Player.Print((type == CodeType.VoiceCode ? "SMS voice call to +" : "SMS to +") + zone + " " + phone + ": code " + code);
            Answer(ActionType.GetCode, true, new Hashtable { ["smart"] = false });
        }

        public void commitCode(string phoneNumber, string zone, string code)
        {
            string phone = (phoneNumber ?? "").Trim(), key = zone + " " + phone;
            if (!ValidPhone(phone, zone)) { Answer(ActionType.CommitCode, false, Error(603, "invalid phone number")); return; }
            if (string.IsNullOrEmpty(code)) { Answer(ActionType.CommitCode, false, Error(466, "empty verification code")); return; }
            if (!codes.TryGetValue(key, out var sent) || sent != code.Trim()) { Answer(ActionType.CommitCode, false, Error(468, "wrong verification code")); return; }
            codes.Remove(key);
            Answer(ActionType.CommitCode, true, new Hashtable { ["country"] = zone, ["phone"] = phone });
        }

        static bool ValidPhone(string phone, string zone) =>
            zone == "86" ? Regex.IsMatch(phone, @"^1\d{10}$") : Regex.IsMatch(phone, @"^\d{5,15}$");

        static Hashtable Error(int status, string detail) => new Hashtable { ["status"] = status, ["detail"] = detail };

        // The SDK answers from its native side on a later frame.
        void Answer(ActionType action, bool ok, Hashtable resp)
        {
            var h = handler;
            if (h == null) return;
            Engine.Post(() => { if (ok) h.onComplete((int)action, resp); else h.onError((int)action, resp); });
        }
    }
}
