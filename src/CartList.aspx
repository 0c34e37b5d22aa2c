<%@ Page Language="C#" AutoEventWireup="true" Inherits="CartList" %>
