<%@ Page Language="C#" AutoEventWireup="true" Inherits="News" %>
