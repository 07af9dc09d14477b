// Stand-in for the maker's Welririx framework (not the real one): results, local strings, the user.
using System;
using System.Collections.Generic;
using System.Resources;

namespace Welririx.Core
{
    public enum ResultSeverity { Success, NoDataFound, Error }

    public class Result
    {
        public readonly long Code;
        public readonly ResultSeverity Severity;
        public readonly string Message;

        public Result(object p_objSource, long p_nCode, ResultSeverity p_eSeverity, string p_sMessage, Exception p_ex = null)
        {
            this.Code = p_nCode;
            this.Severity = p_eSeverity;
            this.Message = p_sMessage;
        }

        public static Result Success => new Result(null, 0, ResultSeverity.Success, null);
        public bool IsSuccess => this.Severity == ResultSeverity.Success;
        public bool IsNoDataFound => this.Severity == ResultSeverity.NoDataFound;

        /// <summary>Keeps the more severe result, the left one on a tie.</summary>
        public static Result operator +(Result p_eLeft, Result p_eRight) => p_eRight.Severity > p_eLeft.Severity ? p_eRight : p_eLeft;

        public override string ToString() => this.Severity + ": " + this.Message;
    }

    public class Strings
    {
        public string LoadLocalString(string p_sID, object p_objOwner) => new ResourceManager(p_objOwner.GetType()).GetString(p_sID);

        public Result LoadLocalString(ref string p_sText, object p_objOwner, string p_sID, params string[] p_sParams)
        {
            string l_sFormat = this.LoadLocalString(p_sID, p_objOwner);
            if (l_sFormat == null)
            {
                return new Result(p_objOwner, 0, ResultSeverity.Error, "No local string " + p_sID);
            }
            p_sText = string.Format(l_sFormat, p_sParams);
            return Result.Success;
        }
    }

    public static class ServerApplication
    {
        public static readonly Strings Strings = new Strings();
    }

    public class User
    {
        private readonly HashSet<int> m_setAccessIds;

        public User(params int[] p_nAccessIds) { this.m_setAccessIds = new HashSet<int>(p_nAccessIds); }

        public bool HasAccess(int p_nAccessId) => this.m_setAccessIds.Contains(p_nAccessId);
    }
}

namespace Welririx.Core.Metadata
{
    public static class NullDefault
    {
        public const string StringDefault = "";
    }
}

namespace Welririx.Core.Business
{
    public class ComponentList : Dictionary<string, object>
    {
        public void Add(object p_objComponent, string p_sID) => this[p_sID] = p_objComponent;

        public object GetByID(string p_sID) => this[p_sID];
    }
}

namespace Welririx.UI.DataUtility
{
    public static class Converter
    {
        public static int CastToInt(object p_objValue) => Convert.ToInt32(p_objValue);

        public static string CastToString(object p_objValue) => Convert.ToString(p_objValue);
    }
}
