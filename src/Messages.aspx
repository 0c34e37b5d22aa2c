<%@ Page Language="C#" AutoEventWireup="true" Inherits="Messages" %>
