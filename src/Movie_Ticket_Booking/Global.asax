<%@ Application Codebehind="Global.asax.cs" Inherits="Movie_Ticket_Booking.WebApiApplication" Language="C#" %>
