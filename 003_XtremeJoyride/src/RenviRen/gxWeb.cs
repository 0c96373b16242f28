using System;

using Dragonfly;

namespace RenviRen
{
	//---------------------------------------------------
	//
	// gxWeb
	//
	// The game's client for its server: check-in, scores and records, leaderboards,
	// messages and their images, cloud saves and the upgrade link. Every request goes
	// through an xWebService, so each callback gets the HttpWebRequest as its AsyncState.
	// Values that reach the leaderboards (nickname, vehicle data) are sent URI-escaped,
	// as the leaderboards unescape them. The server's address is read from XJ_SERVER.
	//
	//---------------------------------------------------
	public class gxWeb
	{
		public const string DefaultServerAddress = "http://127.0.0.1:8642";

		private static gxWeb _singleton;

		private string _serverAddress;

		public static gxWeb Instance
		{
			get { return _singleton; }
		}

		private gxWeb()
		{
			_serverAddress = Environment.GetEnvironmentVariable("XJ_SERVER");
			if(string.IsNullOrEmpty(_serverAddress))
			{
				_serverAddress = DefaultServerAddress;
			}
			_serverAddress = _serverAddress.TrimEnd('/');
		}

		public static void Initialize()
		{
			_singleton = new gxWeb();
		}

		public void SendUser(AsyncCallback callback)
		{
			xWebService web = beginRequest("/user");
			addUser(web);
			web.SendRequest(callback);
		}

		public void SendUserRecords(gxTotalMetrics overall, AsyncCallback callback)
		{
			xWebService web = beginRequest("/records");
			addUser(web);
			web.AddParam("metrics", Uri.EscapeDataString(xJSON.Serialize(overall)));
			web.AddParam("cars", gxProfile.Instance.NumCars);
			web.SendRequest(callback);
		}

		public void SendScore(gxGameMetrics metrics, AsyncCallback callback)
		{
			xWebService web = beginRequest("/score");
			addUser(web);
			web.AddParam("metrics", Uri.EscapeDataString(metrics.GetData()));
			web.AddParam("vehicle", Uri.EscapeDataString(metrics.VehicleData.GetData()));
			web.SendRequest(callback);
		}

		public void GetScores(int count, gxLeaderboardsType type, AsyncCallback callback)
		{
			xWebService web = beginRequest("/scores");
			web.AddParam("field", gxLeaderboardsScreen.GetSortField(type));
			web.AddParam("count", count);
			web.SendRequest(callback);
		}

		public void GetMessages(AsyncCallback callback)
		{
			xWebService web = beginRequest("/messages");
			web.SendRequest(callback);
		}

		public void GetImage(string uri, AsyncCallback callback)
		{
			xWebService web = new xWebService();
			web.BeginRequest(uri);
			web.SendRequest(callback);
		}

		public void SendCloudSaveData(string data, AsyncCallback callback)
		{
			xWebService web = beginRequest("/cloudsave");
			addUser(web);
			web.AddParam("data", data);
			web.SendPostRequest(callback);
		}

		public void GetUpgradeLink(AsyncCallback callback)
		{
			xWebService web = beginRequest("/upgradelink");
			web.SendRequest(callback);
		}

		// Each request gets its own xWebService, as a post keeps its data there until it is sent.
		private xWebService beginRequest(string path)
		{
			xWebService web = new xWebService();
			web.BeginRequest(_serverAddress + path);
			return web;
		}

		// Says who the player is.
		private void addUser(xWebService web)
		{
			web.AddParam("userid", xCore.UserID);
			web.AddParam("nickname", Uri.EscapeDataString(gxProfile.Instance.Nickname));
		}
	}
}
