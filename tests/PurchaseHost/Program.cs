// Test-only host: the test's own call makes the store stand-in complete the next purchase, then the player runs.
SydaBex.BillingPlugin.CompleteNextPurchaseForTest(args[0], args[1]);
return (int)System.Reflection.Assembly.Load("Player").EntryPoint.Invoke(null, new object[] { args[2..] });
