/*
 * Phone helpers whose results arrive through callbacks: contact permission, the contact list as
 * strings, and SMS sending.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Valbezo
{
	interface PhoneUtilsDriver
	{	
		void AskContactPermission(Action<bool> callback);	
		void GetContactList(Action<List<string>> callback);
		void FillAndSendSms(string number, string message, Action<bool> callback);
	}
}
