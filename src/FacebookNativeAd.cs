/*
 * Declares an empty native ad type that derives from AbstractNativeAd and adds no members.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Scripting;
using TapjoyUnity.Internal;

public class FacebookNativeAd : AbstractNativeAd
{

}
