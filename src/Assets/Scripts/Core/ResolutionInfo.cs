using System;

[Serializable]
public class ResolutionInfo {
    public int width;
    public int height;
    public int refreshRate;

    public ResolutionInfo(int width, int height, int refreshRate) {
        this.width = width;
        this.height = height;
        this.refreshRate = refreshRate;
    }
}
