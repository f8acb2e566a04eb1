/*
 * A frame's Duration is its Frames count divided by 60, so 6 frames last 0.1 s and a fractional
 * 1.5 frames last 0.025 s.
 */
using UnityEngine;
using Xunit;

public class ObstacleSpriteDataTests
{
    [Fact]
    public void SpriteFrameDuration_CountsSixtiethsOfASecond()
    {
        var data = ScriptableObject.CreateInstance<ObstacleSpriteData>();
        data.Coin = new SpriteAnimation { Frames = new[] { new SpriteFrame { Frames = 6 }, new SpriteFrame { Frames = 1.5f } } };

        Assert.Equal(0.1f, data.Coin.Frames[0].Duration, 5);
        Assert.Equal(0.025f, data.Coin.Frames[1].Duration, 5);
    }
}
