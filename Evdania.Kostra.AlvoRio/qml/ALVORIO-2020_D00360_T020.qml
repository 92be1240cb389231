<qgis>
<renderer-v2 type="graduatedSymbol" attr="hN">
<ranges><range lower="44.0" upper="45.8" symbol="0"/><range lower="45.8" upper="47.6" symbol="1"/><range lower="47.6" upper="49.4" symbol="2"/><range lower="49.4" upper="51.2" symbol="3"/><range lower="51.2" upper="53.0" symbol="4"/></ranges>
<symbols><symbol name="0"><layer><prop k="color" v="255,255,204,255"/></layer></symbol><symbol name="1"><layer><prop k="color" v="161,218,180,255"/></layer></symbol><symbol name="2"><layer><prop k="color" v="65,182,196,255"/></layer></symbol><symbol name="3"><layer><prop k="color" v="44,127,184,255"/></layer></symbol><symbol name="4"><layer><prop k="color" v="37,52,148,255"/></layer></symbol></symbols>
</renderer-v2>
</qgis>
