/*
 * Shows every fish species as framed slots laid over the animated underwater scene, and lets one
 * pad browse them and pick a fish to play. OnStart rebuilds the slot list through InitCatalog, and
 * Update moves an ElementList cursor with the left stick. In SelectMode, Update also changes body
 * color with the D-pad and, on A, copies the highlighted fish's type, body and color into
 * GameObjectPool before switching to the play state. Draw renders the scene, then each slot's
 * frame, glow, fish or locked silhouette and label, and finally stat bars for the slot under that
 * same cursor.
 */
namespace FishHunter {
  #region Using Directives

  using System;
  using System.Collections.Generic;
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Graphics;
  using Microsoft.Xna.Framework.Input;

  #endregion

  public class StateFishCatalog : StatePlayCommon {
    #region Nested classes

    /// <summary>
    /// One catalog slot holds its frame position, the fish drawn in it, whether it is locked, and
    /// the index into Fish.colors of its current body color.
    /// </summary>
    public class Selection {
      public Vector2 Position;
      public float Scale;
      public bool Locked;
      public Fish Fish;
      public int ColorIndex;
    }

    #endregion
    /// <summary>
    /// When false the screen is browse only: color change, A selection, their hints and the
    /// highlight frame are off, while stick movement, B and the glow still work.
    /// </summary>
    public bool SelectMode = true;


    List<Selection> select;
    /// <summary>
    /// Display names are picked by slot position in select, not by species.
    /// </summary>
    String[] names = { "Strippy", "Blake", "Vico", "Nico", "Spinky", "Minky", "Spooky", "Skalmar", "Barack", "Spike", "Headie", "Sharky" };

    NavigationBar navigation;
    Controller ctrl;
    Sprite frame1, frame2, frameBg;

    ElementList index;
    PlayerIndex playerIndex;
    Sprite dnaStrand;

    Pulser glow;

    HPBar barSpeed, barAccel, barFat, barAgil;

    /// <summary>
    /// One-time setup of sprites, stat bars and the glow pulser. Slots are built later, on each
    /// OnStart.
    /// </summary>
    public override void Initialize() {
      base.Initialize();

      ctrl = GameObjectPool.ctrl;

      select = new List<Selection>();

      frame1 = new Sprite(Config.content, "Frame250x110_f1", null, Color.White);
      frame2 = new Sprite(Config.content, "Frame250x110_f2", null, Color.White);
      frameBg = new Sprite(Config.content, "Frame250x110_fg", null, Color.White);
      dnaStrand = new Sprite(Config.content, "DNA", null, Color.White);

      navigation = new NavigationBar(Fonts.MenuFont);
      // Slot FOUR is fixed here, while slots ONE and TWO depend on SelectMode and are set on each
      // OnStart.
      navigation.SetSlot(NavigationBar.Slot.FOUR, NavigationBar.NavButton.B, "Back to menu", 0.35f, 0.5f);

      barSpeed = new HPBar(Config.content, "bar", "bar_frame", Color.Green, Color.DarkBlue, Color.WhiteSmoke, 1f);
      barAccel = new HPBar(Config.content, "bar", "bar_frame", Color.LightBlue, Color.DarkBlue, Color.WhiteSmoke, 1f);
      barFat = new HPBar(Config.content, "bar", "bar_frame", Color.Wheat, Color.DarkBlue, Color.WhiteSmoke, 1f);
      barAgil = new HPBar(Config.content, "bar", "bar_frame", Color.Gold, Color.DarkBlue, Color.WhiteSmoke, 1f);

      // The two colors differ only in red, and Draw uses that channel as the glow's alpha.
      glow = new Pulser();
      glow.addColor(new Color(0, 0, 0));
      glow.addColor(new Color(255, 0, 0));
      glow.setSpeed(1.5f);
      glow.start();
    }


    /// <summary>
    /// Lays slots out in rows from Y 125, each row 150 lower. Within a row, each slot moves right
    /// by the species width times scale plus 50. With a width of 200 at scale 0.9, the first slot
    /// sits at X 125 + 90 = 215 and the next at 215 + 180 + 50 = 445.
    /// </summary>
    void InitCatalog() {
      select.Clear();

      FishSprites.Species speciesData = sprites.GetSpecies(FishSprites.SpeciesType.NORMAL);
      float X = 125f;
      float Scale = 0.9f;
      float Y = 150f;
      float Offset = 50;
      Vector2 pos = new Vector2(X + speciesData.Width * Scale / 2, 125);
      for (int i = 0; i < speciesData.bodies.Count; i++) {
        Fish F = new Fish(FishSprites.SpeciesType.NORMAL, speciesData, i, Scale, 1f, i, i, Fish.colors[i]);
        F.Position = pos;
        AddSelection(pos, 1f, speciesData.param[i].Locked, F, i);
        pos.X += speciesData.Width * Scale + Offset;
      }

      // The second row holds NORMAL2, and PIRANHIA and ANGEL continue on the same row without
      // resetting X.
      speciesData = sprites.GetSpecies(FishSprites.SpeciesType.NORMAL2);
      pos.X = X + speciesData.Width * Scale / 2;
      pos.Y += Y;
      for (int i = 0; i < speciesData.bodies.Count; i++) {
        Fish F = new Fish(FishSprites.SpeciesType.NORMAL2, speciesData, i, Scale, 1f, i, i, Fish.colors[i]);
        F.Position = pos;
        AddSelection(pos, 1f, speciesData.param[i].Locked, F, i);
        pos.X += speciesData.Width * Scale + Offset;
      }

      speciesData = sprites.GetSpecies(FishSprites.SpeciesType.PIRANHIA);
      for (int i = 0; i < speciesData.bodies.Count; i++) {
        Fish F = new Fish(FishSprites.SpeciesType.PIRANHIA, speciesData, i, Scale, 1f, i, i, Fish.colors[i]);
        F.Position = pos;
        AddSelection(pos, 1f, speciesData.param[i].Locked, F, i);
        pos.X += speciesData.Width * Scale + Offset;
      }

      // An extra 65-pixel gap comes before the angel fish.
      pos.X += 65;
      speciesData = sprites.GetSpecies(FishSprites.SpeciesType.ANGEL);
      for (int i = 0; i < speciesData.bodies.Count; i++) {
        Fish F = new Fish(FishSprites.SpeciesType.ANGEL, speciesData, i, Scale, 1f, i, i, Fish.colors[i]);
        F.Position = pos;
        AddSelection(pos, 1f, speciesData.param[i].Locked, F, i);
        pos.X += speciesData.Width * Scale + Offset;
      }


      // The third row uses scale 0.8 and starts 105 pixels further right. Sharks get white bodies
      // instead of an entry from Fish.colors.
      Scale = 0.8f;
      speciesData = sprites.GetSpecies(FishSprites.SpeciesType.SHARK);
      pos.X = X + 105 + speciesData.Width * Scale / 2;
      pos.Y += Y;
      for (int i = 0; i < speciesData.bodies.Count; i++) {
        Fish F = new Fish(FishSprites.SpeciesType.SHARK, speciesData, i, Scale, 1f, i, i, Color.White);
        if (i == 0) F.Position = pos + new Vector2(0, 0);
        if (i == 1) F.Position = pos + new Vector2(0, 0);
        if (i == 2) F.Position = pos;
        AddSelection(pos, 1f, speciesData.param[i].Locked, F, i);
        pos.X += speciesData.Width * Scale + Offset;
      }

      // The hero row starts at the screen's horizontal center, and its slots always record color
      // index 0.
      Scale = 0.85f;
      speciesData = sprites.GetSpecies(FishSprites.SpeciesType.HERO);
      pos.X = Config.ScreenCenterX; ;
      pos.Y += Y;
      for (int i = 0; i < speciesData.bodies.Count; i++) {
        Fish F = new Fish(FishSprites.SpeciesType.HERO, speciesData, i, Scale, 1f, i, i, Color.White);
        F.Position = pos + new Vector2(0, 0);
        AddSelection(pos, 1f, speciesData.param[i].Locked, F, 0);
        pos.X += speciesData.Width * Scale + Offset;
      }

      // The cursor is created only on the first build, so later OnStart calls reuse it, its
      // position and the slot count it was sized with.
      if (index == null) {
        index = new ElementList(select.Count, select.Count);
      }
    }

    /// <summary>
    /// The enabled argument is stored as Locked, and InitCatalog passes each species' Locked flag
    /// into it.
    /// </summary>
    void AddSelection(Vector2 pos, float scale, bool enabled, Fish f, int colorIndex) {
      Selection s = new Selection();
      s.Position = pos;
      s.Scale = scale;
      s.Locked = enabled;
      s.Fish = f;
      s.ColorIndex = colorIndex;

      select.Add(s);
    }

    /// <summary>
    /// Reads the pad that owns this screen and rebuilds the slots each time the state starts.
    /// Earlier color picks are reset, and current unlock flags are read again.
    /// </summary>
    public override void OnStart() {
      base.OnStart();

      playerIndex = GameObjectPool.PadIndex;

      if (SelectMode) {
        navigation.SetSlot(NavigationBar.Slot.ONE, NavigationBar.NavButton.DPAD_VERTICAL, "Change color", 0.5f, 0.5f);
        navigation.SetSlot(NavigationBar.Slot.TWO, NavigationBar.NavButton.A, "Select fish and play", 0.35f, 0.5f);
      } else {
        navigation.SetEmptySlot(NavigationBar.Slot.ONE);
        navigation.SetEmptySlot(NavigationBar.Slot.TWO);
      }



      InitCatalog();
    }

    public override void Update(float gt) {
      base.Update(gt);

      // The background pieces keep animating while the catalog is shown.
      glow.Update(gt);

      Map.Update(gt);
      bubbles.Update(gt);

      // B leaves for the menu in either mode.
      if (ctrl.IsButtonState(playerIndex, Buttons.B, ButtonStateExt.Pressed)) {
        GameObjectPool.StateManager.ChangeState(GAME_STATES.MENU);
      }

      // Left maps to Up and right to Down on the cursor, and each move plays a click.
      if (ctrl.IsButtonState(playerIndex, Buttons.LeftThumbstickLeft, ButtonStateExt.Pressed)) {
        index.Up();
        GameObjectPool.Audio.PlaySound("MenuMoveItem");
      }

      if (ctrl.IsButtonState(playerIndex, Buttons.LeftThumbstickRight, ButtonStateExt.Pressed)) {
        index.Down();
        GameObjectPool.Audio.PlaySound("MenuMoveItem");
      }

      if (SelectMode) {
        if (ctrl.IsButtonState(playerIndex, Buttons.DPadUp, ButtonStateExt.Pressed)) {
          // The color index is clamped, not wrapped: at 0, pressing up keeps 0, and at the last
          // color, pressing down stays there. BodyColor is updated at once so Draw shows the
          // change.
          select[index.Index].ColorIndex = (int)MathHelper.Clamp(select[index.Index].ColorIndex - 1, 0, Fish.colors.Length - 1);
          select[index.Index].Fish.BodyColor = Fish.colors[select[index.Index].ColorIndex];
          GameObjectPool.Audio.PlaySound("MenuSelectItem", 0.5f);
        }

        if (ctrl.IsButtonState(playerIndex, Buttons.DPadDown, ButtonStateExt.Pressed)) {
          select[index.Index].ColorIndex = (int)MathHelper.Clamp(select[index.Index].ColorIndex + 1, 0, Fish.colors.Length - 1);
          select[index.Index].Fish.BodyColor = Fish.colors[select[index.Index].ColorIndex];
          GameObjectPool.Audio.PlaySound("MenuSelectItem", 0.5f);
        }

        if (ctrl.IsButtonState(playerIndex, Buttons.A, ButtonStateExt.Pressed)) {
          // A locked slot answers A with the move sound and the screen stays open. An unlocked one
          // stores the fish's type, body index and color in GameObjectPool, then changes to PLAY.
          if (!select[index.Index].Locked) {
            GameObjectPool.Audio.PlaySound("MenuSelectItem");
            GameObjectPool.SelectedType = select[index.Index].Fish.type;
            GameObjectPool.SelectedIndex = select[index.Index].Fish.Body;
            GameObjectPool.SelectedColor = select[index.Index].Fish.BodyColor;
            StateManager.ChangeState(GAME_STATES.PLAY);
          } else {
            GameObjectPool.Audio.PlaySound("MenuMoveItem");
          }
        }

        if (ctrl.IsButtonState(playerIndex, Buttons.B, ButtonStateExt.Pressed)) {
          StateManager.ChangeState(GAME_STATES.MENU);
          GameObjectPool.Audio.PlaySound("MenuSelectItem");
        }
      }


    }

    public override void Draw() {
      base.Draw();



      // The fish pool, bubbles and DNA are drawn over a transparent clear, then ResolveBackBuffer
      // copies that frame into backbuffer.
      Config.device.Clear(Color.TransparentBlack);

      sprites.DrawFishPool(GameObjectPool.SpriteBatch, ref GameObjectPool.fishPool);
      bubbles.Draw(GameObjectPool.SpriteBatch);
      dna.Draw(GameObjectPool.SpriteBatch);

      Config.device.ResolveBackBuffer(backbuffer);
      // The screen is cleared and the map drawn, then the effect redraws the captured scene
      // through the map's mask.
      Config.device.Clear(Color.Black);
      Map.Draw(GameObjectPool.SpriteBatch, WaterColor.pulserColor);
      effect.Draw(GameObjectPool.SpriteBatch, Map.GetMask, backbuffer, Vector2.Zero, Color.SeaShell, 1f, 3f);

      blood.Draw();
      bubbleParticle.Draw();
      bones.Draw();
      dnaParticles.Draw();

      Map.DrawPlants(GameObjectPool.SpriteBatch, WaterColor.pulserColor, plantType);

      GameObjectPool.SpriteBatch.BeginFont(true);
      MessagePool.Draw(GameObjectPool.SpriteBatch, Vector2.Zero);
      GameObjectPool.SpriteBatch.End();
      MessagePool.DrawInfoBars();


      ShaderSpriteBatch batch = GameObjectPool.SpriteBatch;

      // Each slot uses its own Begin/End pairs because the blend mode changes between the frame,
      // the glow and the fish.
      for (int i = 0; i < select.Count; i++) {

        batch.Begin(SpriteBlendMode.AlphaBlend);
        batch.Draw(frameBg.Diffuse, select[i].Position, frameBg.Rect, Color.White, 0f, frameBg.Origin, 1.05f);
        batch.Draw(frame1.Diffuse, select[i].Position, frame1.Rect, Color.White, 0f, frame1.Origin, 1.07f);
        // The bright frame marks the highlight only in SelectMode.
        if (i == index.Index && SelectMode) {
          batch.Draw(frame2.Diffuse, select[i].Position, frame2.Rect, Color.White, 0f, frame2.Origin, 1.07f);
        }
        batch.End();

        //glow
        if (i == index.Index) {
          Color c = Color.White;
          // The glow's alpha follows the pulser's red channel, so under Additive blending the
          // frame brightens and fades with it.
          c.A = glow.pulserColor.R;
          batch.Begin(SpriteBlendMode.Additive);
          batch.Draw(frame2.Diffuse, select[i].Position, frame2.Rect, c, 0f, frame2.Origin, 1.07f);
          batch.End();
        }


        // An unlocked slot shows the colored fish and its name. A locked one shows only the fish's
        // shape, a DNA icon, a "?" and the DNA collected against the amount required, such as
        // "3/10".
        if (!select[i].Locked) {
          sprites.DrawFish(batch, select[i].Fish, false);
        } else {
          sprites.DrawFishShape(batch, select[i].Fish, select[i].Fish.Position, select[i].Fish.Scale);
          batch.Begin(SpriteBlendMode.AlphaBlend);
          batch.Draw(dnaStrand.Diffuse, select[i].Position + new Vector2(15, 40), dnaStrand.Rect, Color.White, 0f, dnaStrand.Origin, 0.35f);
          batch.End();
        }


        batch.BeginFont();

        if (!select[i].Locked) {
          batch.DrawString(Fonts.MenuFont, select[i].Position - new Vector2(0f, 60f), names[i], Color.WhiteSmoke, 0.4f, ShaderSpriteBatch.Align.Right);
        } else {
          batch.DrawString(Fonts.MenuFont, select[i].Position, "?", Color.WhiteSmoke, 1.5f, ShaderSpriteBatch.Align.VCenter);
          FishSprites.SpeciesParams param = sprites.GetFishParams(select[i].Fish);
          batch.DrawString(Fonts.MenuFont, select[i].Position + new Vector2(35f, 40f), param.DnaCollected + "/" + param.DnaAmount, Color.Red, 0.5f);
        }

        batch.End();
      }


      // The stats follow the highlighted slot in both modes.
      DrawParameters(batch, select[index.Index].Fish);

      navigation.Draw(batch);
    }




    /// <summary>
    /// Labels are drawn 24 pixels apart starting at SafeAreaBottom - 170. After four steps pos.Y is
    /// at -74, and moving back by 4 × 24 + 8 = 104 puts the first bar at -178, 8 pixels above the
    /// Speed label and 16 pixels to the right.
    /// </summary>
    void DrawParameters(ShaderSpriteBatch batch, Fish f) {
      Vector2 pos = new Vector2(Config.SafeAreaLeft + 150, Config.SafeAreaBottom - 170);
      float ydelta = 24;

      FishSprites.SpeciesParams fishParam = sprites.GetFishParams(f);
      FishSprites.SpeciesParams heroParam = sprites.GetSpecies(FishSprites.SpeciesType.HERO).param[0];

      batch.BeginFont(true);
      batch.DrawString(Fonts.MenuFont, pos, "Speed", Color.WhiteSmoke, 0.45f, ShaderSpriteBatch.Align.Left);
      pos.Y += ydelta;
      batch.DrawString(Fonts.MenuFont, pos, "Acceleration", Color.WhiteSmoke, 0.45f, ShaderSpriteBatch.Align.Left);
      pos.Y += ydelta;
      batch.DrawString(Fonts.MenuFont, pos, "Agility", Color.WhiteSmoke, 0.45f, ShaderSpriteBatch.Align.Left);
      pos.Y += ydelta;
      batch.DrawString(Fonts.MenuFont, pos, "Fat", Color.WhiteSmoke, 0.45f, ShaderSpriteBatch.Align.Left);
      pos.Y += ydelta;
      batch.End();

      // Maxima come from the hero species' first body, so hero values fill the bars. Speed adds
      // SpeedRange on both sides: a hero at 4 + 2 = 6 against a fish at 3 + 1 = 4 fills two
      // thirds. Fat is measured against 1.
      barAccel.MaxValue = heroParam.Accel;
      barAgil.MaxValue = heroParam.Agility;
      barFat.MaxValue = 1;
      barSpeed.MaxValue = heroParam.Speed + heroParam.SpeedRange;

      barAccel.Value = fishParam.Accel;
      barSpeed.Value = fishParam.Speed + fishParam.SpeedRange;
      barAgil.Value = fishParam.Agility;
      barFat.Value = fishParam.FatFactor;

      pos.Y -= (ydelta * 4 + 8);

      pos.X += 16;
      // Bars are drawn in the same order as the labels: speed, acceleration, agility, fat.
      barSpeed.Draw(batch, pos);
      pos.Y += ydelta;
      barAccel.Draw(batch, pos);
      pos.Y += ydelta;
      barAgil.Draw(batch, pos);
      pos.Y += ydelta;
      barFat.Draw(batch, pos);

    }
  }
}
