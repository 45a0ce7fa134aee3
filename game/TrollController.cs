/*
 * Makes Block run the Attack coroutine in its place.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

	public class TrollController : OgreController {

		protected override IEnumerator Block () {
			return Attack();
		}
	}
