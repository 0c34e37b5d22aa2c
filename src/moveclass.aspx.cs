/*
 * A page whose load handler is empty, so it adds no server-side behavior.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using DrabeTra;

public partial class moveclass : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }
}
