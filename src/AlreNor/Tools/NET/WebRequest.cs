using System;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace AlreNor.Tools.NET
{
	/// <summary>
	/// Plain HTTP calls whose answer nobody waits for, such as tracking pixels.
	/// </summary>
	public static class WebRequest
	{
		private static readonly HttpClient _client = new HttpClient();

		/// <summary>
		/// Sends a GET to url in the background. A failure is logged, never thrown.
		/// </summary>
		public static void GetRequest(string url)
		{
			Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage response = await _client.GetAsync(url))
					{
						if (!response.IsSuccessStatusCode)
						{
							Debug.LogWarning("WebRequest : GET " + url + " answered " + (int)response.StatusCode);
						}
					}
				}
				catch (Exception e)
				{
					Debug.LogWarning("WebRequest : GET " + url + " failed : " + e.Message);
				}
			});
		}
	}
}
