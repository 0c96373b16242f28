/*
 * Keeps one process-wide analytics object, created by Initialize and reached through Instance,
 * which stays null until Initialize runs. Construction reads the player's nation from the
 * profile's check-in data.
 */
namespace RenviRen
{
	public class gxAnalyticsManager
	{
		private static gxAnalyticsManager _singleton;

		/// <summary>
		/// Fallback nation code, kept when the profile, its check-in data or its nation is missing
		/// or empty.
		/// </summary>
		private string _nation = "_na_";

		public static gxAnalyticsManager Instance
		{
			get { return _singleton; }
		}

		private gxAnalyticsManager()
		{
			// Each link is null-checked in turn, so Initialize can run before the profile has any
			// check-in data.
			if(gxProfile.Instance != null && gxProfile.Instance.CheckInData != null && !string.IsNullOrEmpty(gxProfile.Instance.CheckInData.Nation))
			{
				_nation = gxProfile.Instance.CheckInData.Nation;
			}
		}

		public static void Initialize()
		{
			_singleton = new gxAnalyticsManager();
		}

		public void ResumeSession()
		{
		}

		public void LogScore(gxGameMetrics metrics)
		{
			int distanceKm = metrics.Distance;
			distanceKm -= distanceKm%1000;
		}

		public void LogVehiclePurchase(int type)
		{
			
		}

		public void LogUpgradePurchase(int upgradeType, int vehicleType)
		{
		}

		public void LogDecalPurchase(int decalType, int vehicleType)
		{
		}

		public void LogRimPackPurchase(int rimPackType)
		{
			
		}

		public void LogIAP(int type, float price)
		{
			
		}

		public void LogGameStarted()
		{
			
		}

		public void LogGameFinished()
		{
			
		}

		public void LogCloudRestore()
		{
			
		}

		public void LogFullVersionView()
		{
			
		}

		public void LogFullVersionPurchase()
		{
			
		}

		public void Log(string message)
		{
		}
	}
}
