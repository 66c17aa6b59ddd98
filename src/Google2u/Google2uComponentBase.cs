/*
 * MonoBehaviour base whose empty virtual hooks let subclasses accept string-list rows and clear.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Google2u
{
	public class Google2uComponentBase : MonoBehaviour
	{
		public virtual void AddRowGeneric ( List<string>   input  )  {}
		public virtual void Clear ()  {}
	}
}
