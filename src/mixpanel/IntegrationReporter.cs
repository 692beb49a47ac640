/*
 * Once a token is set, sends one Mixpanel "Integration" track request and retries it if it fails.
 */
using System;
using System.Text;
using System.Collections.Generic;

using UnityEngine;

namespace mixpanel
{
  class IntegrationReporter : MonoBehaviour{
    public string token;
    void Update(){
      if(token == null || token.Length == 0){
        return;
      }
      // Turning off Update stops further sends. WaitForRequest turns it back on after an error, so
      // the next frame retries.
      enabled = false;
      string url = BuildRequestURL ();
      WWW request = new WWW(url);
      StartCoroutine(WaitForRequest(request));
    }
    private string BuildRequestURL () {
      // The token field goes in as distinct_id; the JSON is UTF-8 encoded, Base64-encoded and sent
      // as the data query parameter.
      string json = "{\"event\":\"Integration\",\"properties\":{\"token\":\"" + "YOUR_MIXPANEL_TOKEN" + "\",\"mp_lib\":\"unity\",\"distinct_id\":\"" + token + "\"}}";
      byte[] JSONBytes = Encoding.UTF8.GetBytes (json);
      string JSONEncoded = Convert.ToBase64String (JSONBytes);
      return("https://api.mixpanel.com/track/?data=" + JSONEncoded);
    }
    private IEnumerator<WWW> WaitForRequest(WWW request) {
      yield return request;
      if(request.error != null){
        enabled = true;
      }
      request.Dispose();
    }
  }
}
