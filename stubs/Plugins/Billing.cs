// Stand-in for the app store's in-app billing service (Google Play billing / the App Store), as
// PurchaseController calls it: buy a product, restore what was bought. It answers two frames later,
// as the store takes a while, so the game's wait message is on the screen for a frame. No store is
// here, so it answers unpaid: a purchase ends "not paid" and a restore finds nothing. Only a test's
// own call (Billing.answerPaid = true) makes it answer paid; then each product bought is kept as a
// line of billing.txt under the device's storage (Engine.dataPath), and a restore finds them.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Billing {
	const string fileName = "billing.txt";

	// Set only by a test: purchases are paid and remembered, restores find them.
	public static bool answerPaid = false;

	// Buys one product; done(productId, paid) runs two frames later.
	public static void purchase(string productId, Action<string, bool> done) {
		bool paid = answerPaid;
		if (paid) {
			DataFile.Append(fileName, productId);
		}
		Debug.Log("<Billing.purchase> " + productId + (paid ? " paid" : " not paid"));
		Answer(() => done(productId, paid));
	}

	// Asks for the products bought before; done(productIds) runs two frames later.
	public static void restore(Action<string[]> done) {
		List<string> products = new List<string>();
		if (answerPaid) {
			foreach (string[] row in DataFile.ReadAll(fileName)) {
				if (!products.Contains(row[0])) {
					products.Add(row[0]);
				}
			}
		}
		Debug.Log("<Billing.restore> " + products.Count + " found");
		Answer(() => done(products.ToArray()));
	}

	// Engine.Later runs an action at the start of the next frame; this runs it a frame after that.
	static void Answer(Action answer) {
		Engine.Later(() => Engine.Later(answer));
	}
}
