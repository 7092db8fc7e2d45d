global using Config = miraTo.Config;
global using Booster = miraTo.Booster;
global using BoosterSpriteItem = miraTo.BoosterSpriteItem;
global using BoosterButtonSprite = miraTo.BoosterButtonSprite;
