/*
 * Handles the member login page. A posted UserName is checked against YX_User together with the
 * MD5 hash of the password. On success the user id goes into the cookie and the session, and the
 * page redirects to the cart; on failure an alert is written. Whenever no redirect happens, the
 * VipLogin template is rendered through the engine's steps in order and written to the response.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Text;
using System.Data.SqlClient;
using DrabeTra;
using CF;
using RALTAFEN.ProductPages;

public partial class Yx_VipLogin : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.Form["UserName"] != null)
        {
            YX_sql exsql = new YX_sql();
            SqlCommand myCommand = new SqlCommand("select YX_UserID from YX_User where YX_UserName=@UserName and YX_PassWord=@PassWord", exsql.con);
            myCommand.Parameters.Add(new SqlParameter("@UserName", SqlDbType.VarChar, 50));
            myCommand.Parameters.Add(new SqlParameter("@PassWord", SqlDbType.VarChar, 50));
            myCommand.Parameters["@UserName"].Value = Request.Form["UserName"].Trim();
            // A missing password is hashed as the empty string instead of failing.
            myCommand.Parameters["@PassWord"].Value = FormsAuthentication.HashPasswordForStoringInConfigFile(Request.Form["PassWord"] ?? "", "MD5");
            object UserID;
            exsql.Open();
            try
            {
                UserID = myCommand.ExecuteScalar();
            }
            finally
            {
                exsql.Close();
            }
            // ExecuteScalar returns null when no row matches.
            if (UserID != null)
            {
                HttpCookie cookie = new HttpCookie(ProductCMS.GetCookieName());
                cookie.Values["CH_userid"] = UserID.ToString();
                Response.Cookies.Add(cookie);
                Session["CH_userid"] = UserID.ToString();
                // With endResponse true the page stops here, so neither the alert nor the template
                // runs after a successful login.
                Response.Redirect("CartList.aspx", true);
            }
            // After a failed login, the alert script comes before the page HTML in the same
            // response.
            DrabeTra_fc.Show_Msg("用户名或密码错误");
        }

        StringBuilder sb = new StringBuilder();
        DrabeTra_CMS yl = new DrabeTra_CMS();
        string temp = yl.GetAllTag("VipLogin");
        temp = yl.GetUserTag(temp);
        temp = yl.ReplaceHtmlTag(temp);
        temp = yl.GetStaticTag(temp);
        sb.Append(temp);
        sb.Replace("{$Hope_Type$}", "会员登录_");
        sb.Replace("{$Hope_Skin$}", yl.SitSkinName());
        Response.Write(sb.ToString());
    }
}
