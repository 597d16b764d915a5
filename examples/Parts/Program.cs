/*
 * The callers' and host's part for the library parts that nothing in the program reaches:
 * RectTransformExtension.switchToRectTransform and VRCursor (UI Extensions, made for other
 * programs), AlveMex.Payment.FacebookPayments (Payments.Init builds MobilePayments) and the
 * Facebook SDK example's Pay row (hosted by the SDK's example scene). FacebookPayments' answer goes
 * on to the game server, so the server stand-in starts and the web start scene signs in first, as
 * in the Player.
 */
using System;
using System.Threading;
using AlveMex.Payment;
using Facebook.Unity.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI.Extensions;

public static class Program
{
    public static int Main()
    {
        GameServer.Server server = new GameServer.Server();
        server.Start();
        Scenes.Register();
        SceneManager.LoadScene(Scenes.WebStart);
        RunUntil(() => MenuModel.Instance.IsNetworkConnect);

        RectTransform from = (RectTransform)new GameObject("From", typeof(RectTransform)).transform;
        RectTransform panel = (RectTransform)new GameObject("Panel", typeof(RectTransform)).transform;
        RectTransform to = (RectTransform)new GameObject("To", typeof(RectTransform)).transform;
        to.SetParent(panel, false);
        from.sizeDelta = new Vector2(20, 10);
        from.position = new Vector3(100, 50, 0);
        panel.position = new Vector3(30, 20, 0);
        to.anchoredPosition = from.switchToRectTransform(to);
        Console.WriteLine("switchToRectTransform: From at " + from.position + ", To moved to " + to.position);

        VRCursor cursor = new GameObject("Cursor").AddComponent<VRCursor>();
        cursor.xSens = 2;
        cursor.ySens = 0.5f;
        for (int x = 100; x <= 300; x += 100)
        {
            Input.mousePosition = new Vector3(x, 40, 0);
            EngineHost.RunFrame();
            Console.WriteLine("VRCursor: mouse at " + Input.mousePosition + ", cursor at " + cursor.transform.position);
        }

        Pay pay = new GameObject("Pay").AddComponent<Pay>();
        pay.Enter("Product: ", "coins_1");
        pay.Press("Call Pay");
        RunUntil(() => pay.LastResponse != null);
        Console.WriteLine("Pay row: " + pay.LastResponse.Replace("\n", " "));

        int balance = MenuModel.Instance.Balance, updates = server.RequestsOf("users.update-data").Length;
        PlatformsHelper.IsPlatformDialogActive = true;
        new FacebookPayments().Pay("1", "coins_1");
        RunUntil(() => server.RequestsOf("users.update-data").Length > updates);
        Console.WriteLine("FacebookPayments: sent " + server.RequestsOf("users.payment-verification")[0].Data["info"].ToJson()
            + "; balance " + balance + " before, " + MenuModel.Instance.Balance + " after");

        server.Stop();
        return 0;
    }

    // Runs frames, the server answering meanwhile, until done is true.
    private static void RunUntil(Func<bool> done)
    {
        while (!done())
        {
            EngineHost.RunFrame();
            Thread.Sleep(1);
        }
    }
}
