/*
 * Stores the current user id, token and session id behind getters that throw
 * InvalidOperationException until InitUser has run, and for SessionId until InitSession has run
 * too. InitUser must come first. It rejects a second call unless forced, requires non-empty values
 * and clears any earlier session. InitSession requires an initialized user.
 */
using System;

namespace Services
{
	class AuthService
	{
		public string UserId
		{
			get
			{
				AssertUser();
				return _userId;
			}
		}

		/// <summary>
		/// Skips the check, so it can return the default "-1" before any user is set.
		/// </summary>
		public string UserIdUnsafe
		{
			get
			{
				return _userId;
			}
		}

		public string Token
		{
			get
			{
				AssertUser();
				return _token;
			}
		}

		public string SessionId
		{
			get
			{
				AssertUser();
				AssertSession();
				return _sessionId;
			}
		}

		public bool IsUserInited
		{
			get
			{
				return !string.IsNullOrEmpty( _userId ) && !string.IsNullOrEmpty( _token );
			}
		}

		public bool IsSessionInited
		{
			get
			{
				return !string.IsNullOrEmpty( _sessionId );
			}
		}

		#region Commands
		public void InitUser( string userId, string token, bool force = false )
		{
			if ( IsUserInited && !force )
			{
				throw new InvalidOperationException( "User already initialized" );
			}

			if ( string.IsNullOrEmpty( userId ) )
			{
				throw new ArgumentNullException( "userId" );
			}

			if ( string.IsNullOrEmpty( token ) )
			{
				throw new ArgumentNullException( "token" );
			}

			_userId = userId;
			_token = token;
			_sessionId = null;
		}

		public void InitSession( string sessionId )
		{
			AssertUser();

			if ( string.IsNullOrEmpty( sessionId ) )
			{
				throw new ArgumentNullException( "sessionId" );
			}

			_sessionId = sessionId;
		}
		#endregion

		void AssertUser()
		{
			if ( !IsUserInited )
			{
				throw new InvalidOperationException( "User not initialized" );
			}
		}

		void AssertSession()
		{
			if ( !IsSessionInited )
			{
				throw new InvalidOperationException( "Session not initialized" );
			}
		}

		string _token;
		string _sessionId;
		/// <summary>
		/// Starts as "-1", but IsUserInited stays false until a token is set as well.
		/// </summary>
		string _userId = "-1";
	}
}
