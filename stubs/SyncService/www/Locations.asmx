<%-- Stand-in for the online GarbeBex subscription service: its Locations web service (class in Services.cs). --%>
<%@ WebService Language="C#" Class="SyncService.LocationsWebService, SyncService" %>
