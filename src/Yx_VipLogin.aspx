<%@ Page Language="C#" AutoEventWireup="true" Inherits="Yx_VipLogin" %>
