/*
 * Drives a state machine that loads stored messages, fetches new ones from the web and then opens
 * the message screen. It advances only on a 5-second background timer and on screen changes, and
 * it ignores screen changes while a loading or game screen has focus. A server reply leads either
 * to ReadyToShowNextMessage or to Idle.
 */
using System;
using System.Net;

using Dragonfly;

namespace RenviRen
{
	public class gxMessageManager
	{
		private static gxMessageManager _singleton;
		
		private xBackgroundTimer _timer;
		private gxMessageState _state;
		
		public static gxMessageManager Instance
		{
			get { return _singleton; }
		}
		
		private gxMessageManager()
		{
			_state = gxMessageState.WaitingToLoadMessages;
			
			// A single 5-second delay; it is started again after a deferred load, which spaces out
			// the web request.
			_timer = new xBackgroundTimer(5f);
			_timer.Completed += onTimerCompleted;
			_timer.Start();

			xCore.Screens.ActiveScreenChanged += onActiveScreenChanged;
		}
		
		public static void Initialize()
		{
			_singleton = new gxMessageManager();
		}
		
		private void onTimerCompleted(object sender, EventArgs e)
		{
			if(_state == gxMessageState.WaitingToLoadMessages)
			{
				// Loading is put off during play; the next change to some other screen performs
				// it.
				if(xCore.Screens.FocusedScreen is gxLoadingScreen || xCore.Screens.FocusedScreen is gxGameScreen)
				{
					_state = gxMessageState.ReadyToLoadMessages;
				}
				else
				{
					gxProfile.Instance.LoadMessages();

					_state = gxMessageState.ReadyToRequestMessages;
				}
			}
			else if(_state == gxMessageState.WaitingToRequestMessages)
			{
				_state = gxMessageState.ReadyToRequestMessages;
			}
		}

		private void onActiveScreenChanged(object sender, xScreenChangedEventArgs e)
		{		
			if(xCore.Screens.FocusedScreen is gxLoadingScreen || xCore.Screens.FocusedScreen is gxGameScreen)
			{
				return;
			}

			if(_state == gxMessageState.ReadyToLoadMessages)
			{
				gxProfile.Instance.LoadMessages();

				_state = gxMessageState.WaitingToRequestMessages;
				_timer.Start();
			}
			else if(_state == gxMessageState.ReadyToRequestMessages)
			{
				// The state moves to waiting before any reply arrives, so a later screen change
				// does not send a second request.
				gxWeb.Instance.GetMessages(getMessagesCallback);

				_state = gxMessageState.WaitingForMessageResponse;
			}
			else if(_state == gxMessageState.ReadyToShowNextMessage)
			{
				if(xCore.Screens.FocusedScreen is gxMainScreen)
				{
					gxMessageScreen.PreviousScreen = xCore.Screens.FocusedScreen.ID;
					xCore.Screens.Goto("message");
					
					_state = gxMessageState.Idle;
				}
			}
		}
		
		private void getMessagesCallback(IAsyncResult result)
		{
			// Any failure is swallowed and leaves the state at WaitingForMessageResponse, so no
			// further request or message screen follows.
			try
			{
				// The async state has to be the HttpWebRequest itself, because the response is
				// ended through it.
				HttpWebRequest request = (HttpWebRequest)result.AsyncState;
				using HttpWebResponse webResponse = (HttpWebResponse)request.EndGetResponse(result);
				
				gxWebMessagesData response = xJSON.Deserialize<gxWebMessagesData>(webResponse.GetResponseStream());
				
				foreach(var message in response.Messages)
				{
					message.TimeReceived = DateTime.Now;
				}
				
				gxProfile.Instance.UpdateMessages(response);
				
				if(gxProfile.Instance.IsReadyForMessages && gxProfile.Instance.IsMessageAvailable)
				{
					_state = gxMessageState.ReadyToShowNextMessage;
				}
				else
				{
					_state = gxMessageState.Idle;
				}
			}
			catch(Exception)
			{
				
			}
		}
	}
}
