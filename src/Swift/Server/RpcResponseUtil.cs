using Swift.Lib;

namespace Swift.Server
{
    /// <summary>
    /// A reply succeeded when it carries no errType (or 0); errDesc tells why it did not.
    /// </summary>
    public static class RpcResponseUtil
    {
        public static bool IsSuccess(this Dbase res)
        {
            return res != null && res.QueryInt("errType") == 0;
        }

        public static bool IsSuccessAll(this Dbase res)
        {
            return IsSuccess(res);
        }

        public static string Desc(this Dbase res)
        {
            return res == null ? string.Empty : res.QueryString("errDesc");
        }
    }
}
