using System;
using System.Collections.Generic;
using Xunit;

public class MessengerTests
{
    [Fact]
    public void A_typed_broadcast_reaches_its_listeners_until_they_are_removed()
    {
        var heard = new List<string>();
        Action<int, string> first = (n, s) => heard.Add("first " + n + s);
        Action<int, string> second = (n, s) => heard.Add("second " + n + s);
        Messenger<int, string>.AddListener("typed", first);
        Messenger<int, string>.AddListener("typed", second);
        Messenger<int, string>.Broadcast("typed", 1, "a");
        Messenger<int, string>.RemoveListener("typed", first);
        Messenger<int, string>.Broadcast("typed", 2, "b");
        Messenger<int, string>.RemoveListener("typed", second);
        // With no listener left, this mode calls nothing and does not throw.
        Messenger<int, string>.Broadcast("typed", 3, "c", MessengerMode.DONT_REQUIRE_LISTENER);

        // Listeners run in the order they were added, and a removed one is not called again.
        Assert.Equal(new[] { "first 1a", "second 1a", "second 2b" }, heard);
        // Once the last listener is gone, a broadcast that requires one throws.
        Assert.Throws<InvalidOperationException>(() => Messenger<int, string>.Broadcast("typed", 4, "d"));
    }

    [Fact]
    public void A_missing_listener_throws_only_when_one_is_required()
    {
        Assert.Throws<InvalidOperationException>(() => Messenger.Broadcast("nobody"));
        Messenger.Broadcast("nobody", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    [Fact]
    public void A_signature_that_does_not_match_the_listeners_throws()
    {
        Action<int> listener = _ => { };
        Messenger<int>.AddListener("signature", listener);
        try
        {
            // A name belongs to the first signature registered under it, whether a listener of
            // another type is added or another type is broadcast.
            Assert.Throws<InvalidOperationException>(() => Messenger<string>.AddListener("signature", _ => { }));
            Assert.Throws<InvalidOperationException>(() => Messenger<long>.Broadcast("signature", 1L));
        }
        finally
        {
            // The registry is static, so leaving this listener in place would change the other
            // tests that use this name.
            Messenger<int>.RemoveListener("signature", listener);
        }
    }

    [Fact]
    public void A_broadcast_with_a_return_value_hands_on_each_listeners_result()
    {
        Func<int, string> twice = n => "twice " + 2 * n;
        Func<int, string> thrice = n => "thrice " + 3 * n;
        Messenger<int>.AddListener("returns", twice);
        Messenger<int>.AddListener("returns", thrice);
        var results = new List<string>();
        Messenger<int>.Broadcast<string>("returns", 5, results.Add);
        Messenger<int>.RemoveListener("returns", twice);
        Messenger<int>.RemoveListener("returns", thrice);

        // Each result is handed on in the order the listeners were added.
        Assert.Equal(new[] { "twice 10", "thrice 15" }, results);
    }
}
