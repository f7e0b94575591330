/*
 * Static helpers that each send one Unity Analytics custom event with a fixed event name. Each
 * event carries a dictionary whose values come straight from the string arguments. Callers need no
 * instance, since every method is static. Each event has one parameter except the purchase event,
 * which has three.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System;
using System.Collections.Generic;

public class MyAnalytics : MonoBehaviour {
  public static void LogClick(string click) {
    String eventName = "Click";
    Dictionary<string, object> metrics = new Dictionary<string, object> {
                { "Button", click }
            };
    Analytics.CustomEvent(eventName, metrics);
  }

  public static void LogScreen(string screen) {
    String eventName = "Screen";
    Dictionary<string, object> metrics = new Dictionary<string, object> {
                { "Screen", screen }
            };
    Analytics.CustomEvent(eventName, metrics);
  }

  public static void LogFail(string fail) {
    String eventName = "Fail";
    Dictionary<string, object> metrics = new Dictionary<string, object> {
                { "Fail", fail }
            };
    Analytics.CustomEvent(eventName, metrics);
  }

  /// <summary>
  /// The parameter key here is lowercase "level", while the other events use capitalized keys, so
  /// lookups on this event must match that case.
  /// </summary>
  public static void LogDead(string level) {
    String eventName = "Dead";
    Dictionary<string, object> metrics = new Dictionary<string, object> {
                { "level", level }
            };
    Analytics.CustomEvent(eventName, metrics);
  }

  public static void LogAchievementClaim(string value) {
    String eventName = "AchievementClaim";
    Dictionary<string, object> metrics = new Dictionary<string, object> {
                { "AchievementClaim", value }
            };
    Analytics.CustomEvent(eventName, metrics);
  }

  public static void LogSuccess(string success) {
    String eventName = "Success";
    Dictionary<string, object> metrics = new Dictionary<string, object> {
                { "Success", success }
            };
    Analytics.CustomEvent(eventName, metrics);
  }

  /// <summary>
  /// The event name and the key differ ("FBPostID" and "PostID"), so the event and its value are
  /// looked up under different names.
  /// </summary>
  public static void LogFBPID(string postId) {
    String eventName = "FBPostID";
    Dictionary<string, object> metrics = new Dictionary<string, object> {
                { "PostID", postId }
            };
    Analytics.CustomEvent(eventName, metrics);
  }

  /// <summary>
  /// The price is passed as a string, not a number, together with the currency and title under
  /// separate keys.
  /// </summary>
  public static void LogTransaction(string currency, string price, string title) {
    String eventName = "Purchase";
    Dictionary<string, object> metrics = new Dictionary<string, object> {
                { "Currency", currency },
                { "Price", price },
                { "Title", title }
            };
    Analytics.CustomEvent(eventName, metrics);
  }
}
