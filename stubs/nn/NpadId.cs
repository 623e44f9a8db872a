// Stand-in for nn.hid.NpadId (the console controller id type InputParser names).
namespace nn.hid
{
    public enum NpadId : uint { No1 = 0, Handheld = 0x20 }
}
