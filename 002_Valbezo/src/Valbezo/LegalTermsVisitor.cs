/*
 * Initialize receives an action that the implementation calls when it completes.
 */
using UnityEngine;
using System;

namespace Valbezo
{
	interface LegalTermsVisitor
	{
		void Initialize(Action completionAction);
	}
}
